namespace Siemens.VirtualPlatform.Common.VMxIOMCPViewlet
{
    /// <summary>
    /// The panel layouts; the number stored in the project is the value.
    /// </summary>
    public enum VMxIOMCPTypesEnum
    {
        MILLING,
        TURNING,
        GRP
    }
}
