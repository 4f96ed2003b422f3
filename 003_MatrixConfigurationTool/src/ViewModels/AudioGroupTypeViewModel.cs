/*
 * Holds one audio group type choice with its display texts, and derives from the enum value which
 * output kind the group has and whether it takes input.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class AudioGroupTypeViewModel
    {
        public AudioGroupTypeViewModel(DbAudioGroupTypeEnum value, string name, string description)
        {
            Value = value;
            Name = name;
            Description = description;
        }

        public string Name { get; }
        public string Description { get; }
        public DbAudioGroupTypeEnum Value { get; }
        /// <summary>
        /// HasNodeOutput and HasDeviceOutput are exact opposites, so every value has exactly one
        /// output kind.
        /// </summary>
        public bool HasNodeOutput => !Value.In(DbAudioGroupTypeEnum.SysGroup, DbAudioGroupTypeEnum.FResGroup);
        public bool HasDeviceOutput => Value.In(DbAudioGroupTypeEnum.SysGroup, DbAudioGroupTypeEnum.FResGroup);

        /// <summary>
        /// FResGroup has device output yet still has input; only SysGroup lacks input.
        /// </summary>
        public bool HasInput => Value != DbAudioGroupTypeEnum.SysGroup;
    }
}
