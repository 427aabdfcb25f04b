/*
 * Runs the custom panel's data reader against a data file placed under a temporary folder. The
 * constructor points XDG_DATA_HOME at a random temporary folder before creating the viewlet data
 * directory, so the path helper resolves under that folder. Dispose puts the earlier value back
 * and deletes the folder with everything in it. The single test rewrites one file between reads
 * and checks the filled content and the base type after each read.
 */
using System;
using System.IO;
using Siemens.VirtualPlatform.Common.VMxIOMCPViewlet;
using Siemens.VirtualPlatform.Middleware.VMxIOMCPViewlet;
using Xunit;

/// <summary>
/// The custom panel's reader, on a data folder under a temporary local application data folder.
/// </summary>
public class VMxIOMCPElementDataReaderTests : IDisposable
{
    private readonly string _localDataDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// Saved so Dispose can restore it; it is null when the variable was unset, and setting null
    /// removes the variable again.
    /// </summary>
    private readonly string _previousLocalDataDir = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public VMxIOMCPElementDataReaderTests()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _localDataDir);
        Directory.CreateDirectory(VMxIOMCPPathHelper.GetLocalUserMCPViewletDataDirPath());
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousLocalDataDir);
        Directory.Delete(_localDataDir, true);
    }

    [Fact]
    public void FillsKeyTextsAndKeepsTheBaseTypeAndRefusesAMissingFileOrAnUnknownIdentity()
    {
        var content = new VMxIOMCPButtonsCustomContent();
        var reader = new VMxIOMCPElementDataReader(content);
        string filePath = Path.Combine(VMxIOMCPPathHelper.GetLocalUserMCPViewletDataDirPath(), "CustomMCP.xml");
        // Confirms the file path resolved under the temporary folder, so the writes below land
        // inside it.
        Assert.StartsWith(_localDataDir, filePath);
        // No file exists yet, so the read fails.
        Assert.False(reader.ReadDataAndFill());

        File.WriteAllText(filePath, "<CustomMCP BaseType=\"TURNING\"><Button Identity=\"KEY_T1\" Text=\"Coolant\"/></CustomMCP>");
        Assert.True(reader.ReadDataAndFill());
        Assert.Equal("Coolant", content.GetButtonContentData(VMxIOMCPElementIdentityEnum.KEY_T1).Text);
        Assert.Equal(VMxIOMCPTypesEnum.TURNING, reader.GetCurrentBaseMcpType());

        File.WriteAllText(filePath, "<CustomMCP BaseType=\"GRP\"><Button Identity=\"KEY_T7\" Text=\"Light\"/></CustomMCP>");
        // The second content is refused, and the base type from the earlier successful read,
        // TURNING, is kept.
        Assert.False(reader.ReadDataAndFill());
        Assert.Equal(VMxIOMCPTypesEnum.TURNING, reader.GetCurrentBaseMcpType());
    }
}
