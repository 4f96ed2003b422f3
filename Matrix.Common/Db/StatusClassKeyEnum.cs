namespace Matrix.Common.Db
{
    /// <summary>
    /// The status class keys that the output formats' custom values name. The source fixes no
    /// numbers: these are the suite's own.
    /// </summary>
    public static class StatusClassKeyEnum
    {
        /// <summary>The fire status class, whose custom value is the sample output's address.</summary>
        public const int FireAddress = 1;
    }
}
