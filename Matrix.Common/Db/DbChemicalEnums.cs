namespace Matrix.Common
{
    /// <summary>The NFPA health rating of a chemical (DbChemical.HealthHazard), 0 to 4.</summary>
    public enum DbChemicalHealthHazardEnum
    {
        NoDanger = 0,
        Irritation = 1,
        MayCauseInjury = 2,
        SeriousInjuryPossible = 3,
        Deadly = 4
    }

    /// <summary>The NFPA flammability rating of a chemical (DbChemical.Flammability), 0 to 4.</summary>
    public enum DbChemicalFlammabilityEnum
    {
        DoesNotBurn = 0,
        IgnitesAtPreheating = 1,
        IgnitesAtModerateHeat = 2,
        IgnitesAtNormalTemperatures = 3,
        ExtremelyFlammable = 4
    }

    /// <summary>The NFPA reactivity rating of a chemical (DbChemical.Reactivity), 0 to 4.</summary>
    public enum DbChemicalReactivityEnum
    {
        NormallyStable = 0,
        UnstableWithHeatPressure = 1,
        PossibleViolentReaction = 2,
        DetonatesWithShockOrHeat = 3,
        MayDetonate = 4
    }
}
