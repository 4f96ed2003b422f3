using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// An icon of the floor plans: a device icon, a navigation, macro or audio button, or a label.
    /// </summary>
    public interface IIcon
    {
        int Id { get; }

        string Caption { get; }

        string ImageFile { get; }

        IDevice Device { get; }

        /// <summary>The screen that the icon navigates to; null when it is no navigation button.</summary>
        IScreen NavigationScreen { get; }

        Macro Macro { get; }

        AudioGroup AudioGroup { get; }

        /// <summary>The images shown in place of ImageFile for the events of a status class.</summary>
        IEnumerable<EventIcon> EventIcons { get; }

        /// <summary>Where the icon stands on the screens.</summary>
        IEnumerable<ScreenIcon> Screens { get; }

        /// <summary>The files linked to the icon.</summary>
        IEnumerable<FileLink> FileLinks { get; }
    }

    public sealed class Icon : IIcon
    {
        public Icon(DbIcon icon)
        {
            Id = icon.IconKey;
            Caption = icon.Caption;
            ImageFile = icon.IconPath;
        }

        public int Id { get; }

        public string Caption { get; }

        public string ImageFile { get; }

        public IDevice Device { get; internal set; }

        public IScreen NavigationScreen { get; internal set; }

        public Macro Macro { get; internal set; }

        public AudioGroup AudioGroup { get; internal set; }

        public IEnumerable<EventIcon> EventIcons { get; internal set; } = Enumerable.Empty<EventIcon>();

        public IEnumerable<ScreenIcon> Screens => ScreenList;

        public IEnumerable<FileLink> FileLinks => FileLinkList;

        internal List<ScreenIcon> ScreenList { get; } = new List<ScreenIcon>();

        internal List<FileLink> FileLinkList { get; } = new List<FileLink>();
    }

    /// <summary>
    /// An icon placed on a screen: its position and size there.
    /// </summary>
    public sealed class ScreenIcon
    {
        public ScreenIcon(IIcon icon, IScreen screen, DbIconScreen iconScreen)
        {
            Icon = icon;
            Screen = screen;
            X = iconScreen.Left;
            Y = iconScreen.Top;
            Width = iconScreen.Width;
            Height = iconScreen.Height;
        }

        public IIcon Icon { get; }

        public IScreen Screen { get; }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }
    }

    /// <summary>
    /// The image that an icon shows for the events of one status class.
    /// </summary>
    public sealed class EventIcon
    {
        public EventIcon(DbIconImage image)
        {
            StatusClassId = image.StatusClassNum;
            ImageFile = image.FileName;
        }

        public int StatusClassId { get; }

        public string ImageFile { get; }
    }

    /// <summary>
    /// A macro that a button runs: the commands it sends, one option per device.
    /// </summary>
    public sealed class Macro
    {
        public Macro(DbMacro macro, IEnumerable<MacroOption> macroOptions)
        {
            Id = macro.MacroKey;
            Name = macro.Description;
            HasConfirmation = macro.RequireConfirmation;
            MultiFunctionAction = macro.MultiFunctionAction;
            Group = macro.MacroGroup;
            MacroOptions = macroOptions.ToList();
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>The operator confirms before the macro runs.</summary>
        public bool HasConfirmation { get; }

        public DbMacroMultiFunctionActionEnum MultiFunctionAction { get; }

        /// <summary>The group under which the macro is listed, or empty.</summary>
        public string Group { get; }

        public IEnumerable<MacroOption> MacroOptions { get; }
    }

    /// <summary>
    /// A device of a macro and the command (plug-in menu id) sent to it.
    /// </summary>
    public sealed class MacroOption
    {
        public MacroOption(IDevice device, int action)
        {
            Device = device;
            Action = action;
        }

        public IDevice Device { get; }

        public int Action { get; }
    }

    /// <summary>
    /// An audio group that a button pages.
    /// </summary>
    public sealed class AudioGroup
    {
        public AudioGroup(DbAudioGroup audioGroup)
        {
            Id = audioGroup.AudioGroupKey;
            Name = audioGroup.Description;
            GroupType = (DbAudioGroupTypeEnum)audioGroup.Type;
            InputNumber = audioGroup.Input;
        }

        public int Id { get; }

        public string Name { get; }

        public DbAudioGroupTypeEnum GroupType { get; }

        /// <summary>The input of the digital voice command that the group pages with.</summary>
        public int InputNumber { get; }

        /// <summary>The audio zones of networks paged.</summary>
        public IEnumerable<Zone> Zones => ZoneList;

        /// <summary>The nodes paged (of DVC groups).</summary>
        public IEnumerable<INode> Nodes => NodeList;

        /// <summary>The PAM points paged (of direct and sequence groups).</summary>
        public IEnumerable<IDevice> Devices => DeviceList;

        internal List<Zone> ZoneList { get; } = new List<Zone>();

        internal List<INode> NodeList { get; } = new List<INode>();

        internal List<IDevice> DeviceList { get; } = new List<IDevice>();

        /// <summary>An audio zone of a network, numbered from 1.</summary>
        public sealed class Zone
        {
            public Zone(int network, int number)
            {
                Network = network;
                Number = number;
            }

            public int Network { get; }

            public int Number { get; }
        }
    }
}
