/*
 * Maps a node type id to its plugin command menu: the file is the node type's AppName plus .cfg
 * under the plug-in directory, returned as a new PluginMenu that the caller disposes.
 */
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Commands
{
  internal sealed class CommandFileLocator
  {
    public CommandFileLocator([NotNull] IMatrixFileSystem fileSystem, [NotNull] IMstStatDB mstStatDb)
    {
      FileSystem = fileSystem;
      MstStatDb = mstStatDb;
    }

    private IMatrixFileSystem FileSystem { get; }
    private IMstStatDB MstStatDb { get; }

    public PluginMenu Locate(int nodeTypeId)
    {
      if (nodeTypeId > 0)
      {
        NodeType nodeType = MstStatDb.GetNodeType(nodeTypeId);

        if (nodeType != null)
        {
          var path = Matrix.Common.FileSystem.CombinePaths(FileSystem.Applications.PlugInFileDirectory, nodeType.AppName + ".cfg");

          if (FileSystem.FileExists(path))
            return new PluginMenu(path);
        }
      }

      // Null covers an id of 0 or less, an unknown node type and a missing file alike.
      return null;
    }
  }
}
