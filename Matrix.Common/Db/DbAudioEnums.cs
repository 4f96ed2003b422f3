namespace Matrix.Common
{
    /// <summary>The kinds of audio group (AudioGroups.Type).</summary>
    public enum DbAudioGroupTypeEnum
    {
        Speaker = 0,
        Nac1 = 1,
        Relay = 2,
        Pager = 3,
        Sequence = 4,
        Direct = 5,
        Alert = 6,
        AllCall = 7,
        Evacuate = 8,
        Inactive = 9,
        /// <summary>A system group: devices of the panels, played with no input.</summary>
        SysGroup = 10,
        /// <summary>A fire-response group: devices of the panels, played from an input.</summary>
        FResGroup = 11
    }

    /// <summary>The kinds of input of the digital voice command (DvcInputs.InputType).</summary>
    public enum DbDvcInputInputTypeEnum
    {
        General = 0,
        Emergency = 1,
        MassNotification = 2,
        MassNotificationActiveTone = 3,
        Discrete = 4,
        /// <summary>A general input is no emergency input.</summary>
        None = General,
        /// <summary>The live voice inputs of a command center, with and without the bell; these page
        /// even while fire protection is suppressed.</summary>
        Cmd20LiveBell = 5,
        Cmd20LiveNonBell = 6,
        /// <summary>The workstation's page microphone, and a telephone line (a mass notification page).</summary>
        HotMic = 7,
        Telephone = 8
    }

    /// <summary>The status classes that the icon images are kept for (IconStatusClass.StatusClassNum).</summary>
    public enum DbIconClassEnum
    {
        /// <summary>The image of an icon in no off-normal state.</summary>
        NORMAL = 0,
        /// <summary>A status class slot that the system does not use.</summary>
        STATUS_CLASS_NOT_USED = 99
    }
}
