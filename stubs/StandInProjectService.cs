// Stand-in for the middleware's project service: a project file is a text file of key=value
// lines, the panel type under MCPType.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.VirtualCommisioning.Utilities;
using Siemens.VirtualPlatform.Middleware.Interfaces.Internal;

namespace Stubs
{
    public class StandInProjectService : IMWProjectService
    {
        private const string MCPTypeKey = "MCPType=";
        private readonly string _projectFilePath;
        private readonly string _shadowProjectFilePath;

        public StandInProjectService(string projectFilePath, string shadowProjectFilePath)
        {
            _projectFilePath = projectFilePath;
            _shadowProjectFilePath = shadowProjectFilePath;
        }

        public string GetProjectFilePath()
        {
            return _projectFilePath;
        }

        public string GetShadowProjectFilePath()
        {
            return _shadowProjectFilePath;
        }

        /// <summary>
        /// Fails when there is no file or no MCPType line.
        /// </summary>
        public IVCResult<string> ReadMCPTypeFromVCP(string projectFilePath)
        {
            string line = File.Exists(projectFilePath)
                ? File.ReadAllLines(projectFilePath).FirstOrDefault(l => l.StartsWith(MCPTypeKey))
                : null;

            return line == null ? new VCResult<string>() : new VCResult<string>(line.Substring(MCPTypeKey.Length), true);
        }

        /// <summary>
        /// Replaces the MCPType line, or adds it.
        /// </summary>
        public bool SetMCPTypeToVCP(string projectFilePath, string mcpType)
        {
            List<string> lines = File.Exists(projectFilePath) ? File.ReadAllLines(projectFilePath).ToList() : new List<string>();
            int index = lines.FindIndex(l => l.StartsWith(MCPTypeKey));
            if (index < 0)
            {
                lines.Add(MCPTypeKey + mcpType);
            }
            else
            {
                lines[index] = MCPTypeKey + mcpType;
            }

            File.WriteAllLines(projectFilePath, lines);
            return true;
        }
    }
}
