using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Wraps the IMatrixDB calls of the macro editor, and the plug-in menus for the commands that a
    /// device takes; list results are materialised with ToList.
    /// </summary>
    internal sealed class MacroDatabase
    {
        public MacroDatabase(IMatrixDB matrixDb, IPluginFileReader pluginFileReader)
        {
            this.MatrixDb = matrixDb;
            this.PluginFileReader = pluginFileReader;
        }

        private IMatrixDB MatrixDb { get; }

        private IPluginFileReader PluginFileReader { get; }

        public IEnumerable<DbMacro> GetMacros() => this.MatrixDb.GetMacroList().ToList();

        /// <summary>
        /// The groups that the macros name, each once, in name order.
        /// </summary>
        public IEnumerable<string> GetMacroGroups() => this.GetMacros().Select(m => m.MacroGroup).Where(g => !string.IsNullOrWhiteSpace(g)).Distinct().OrderBy(g => g).ToList();

        public IEnumerable<DbMacroOption> GetMacroOptions(int macroId) => this.MatrixDb.GetMacroOptionList(macroId).ToList();

        /// <summary>
        /// Network number 1, the site, has no devices and is left out.
        /// </summary>
        public IEnumerable<DbNetwork> GetNetworks() => this.MatrixDb.GetNetworkList().ToList().Where(n => n.NetworkNum != 1).ToList();

        public IEnumerable<DbNode> GetNodes(int network) => this.MatrixDb.GetNodeList(network).ToList();

        public IEnumerable<DbDevice> GetDevices(int network, string node) => this.MatrixDb.GetDeviceListByLocation(network, node).ToList();

        public IEnumerable<PluginMenuItem> GetDeviceActions(int nodeTypeId, int deviceTypeId) => this.PluginFileReader.GetDeviceActions(nodeTypeId, deviceTypeId).ToList();

        /// <summary>
        /// The multi-function actions; the name of each splits on '/' into the commands that every
        /// device of the macro must take. None has no name, so it asks no command of a device.
        /// </summary>
        public IEnumerable<MacroMultiFunction> GetMultiFunctions()
        {
            yield return new MacroMultiFunction(DbMacroMultiFunctionActionEnum.None, string.Empty);
            yield return new MacroMultiFunction(DbMacroMultiFunctionActionEnum.DisableOnly, "Disable".Translate());
        }

        public int Add(string name, bool requireConfirmation, int multiFunctionAction, string macroGroup)
        {
            var macro = new DbMacro();
            this.MatrixDb.NewMacro(ref macro, name);
            this.Write(macro, name, requireConfirmation, multiFunctionAction, macroGroup);
            return macro.MacroKey;
        }

        /// <summary>
        /// Does nothing when the macro is not found.
        /// </summary>
        public void Update(int id, string name, bool requireConfirmation, int multiFunctionAction, string macroGroup)
        {
            var macro = new DbMacro();
            if (this.MatrixDb.GetMacro(ref macro, id))
            {
                this.Write(macro, name, requireConfirmation, multiFunctionAction, macroGroup);
            }
        }

        /// <summary>
        /// Deletes the macro with its options; an unknown id does nothing.
        /// </summary>
        public void Delete(int id)
        {
            var macro = new DbMacro();
            if (this.MatrixDb.GetMacro(ref macro, id))
            {
                this.MatrixDb.DeleteMacro(ref macro);
            }
        }

        public void DeleteMacroOptions(int id)
        {
            foreach (var option in this.MatrixDb.GetMacroOptionList(id).ToList())
            {
                var macroOption = option;
                this.MatrixDb.DeleteMacroOption(ref macroOption);
            }
        }

        public void AddMacroOption(int id, int network, string node, string point, int action)
        {
            var option = new DbMacroOption();
            this.MatrixDb.NewMacroOption(ref option, id, network, node, point, action);
        }

        private void Write(DbMacro macro, string name, bool requireConfirmation, int multiFunctionAction, string macroGroup)
        {
            macro.Description = name;
            macro.RequireConfirmation = requireConfirmation;
            macro.MultiFunctionAction = (DbMacroMultiFunctionActionEnum)multiFunctionAction;
            macro.MacroGroup = macroGroup;
            this.MatrixDb.WriteMacro(ref macro);
        }
    }

    /// <summary>
    /// A multi-function action with its name.
    /// </summary>
    internal sealed class MacroMultiFunction
    {
        public MacroMultiFunction(DbMacroMultiFunctionActionEnum function, string description)
        {
            this.Function = function;
            this.Description = description;
        }

        public DbMacroMultiFunctionActionEnum Function { get; }

        public string Description { get; }
    }
}
