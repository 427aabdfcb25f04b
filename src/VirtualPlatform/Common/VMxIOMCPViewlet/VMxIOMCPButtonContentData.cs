namespace Siemens.VirtualPlatform.Common.VMxIOMCPViewlet
{
    /// <summary>
    /// What a custom panel shows on a key in place of its default look.
    /// </summary>
    public class VMxIOMCPButtonContentData
    {
        public string Text { get; set; }
    }
}
