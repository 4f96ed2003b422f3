using Matrix.Common;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Acess chemical database information
    /// </summary>
    internal sealed class ChemicalDatabase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChemicalDatabase"/> class.
        /// </summary>
        /// <param name="matrixDb">The matrix db.</param>
        public ChemicalDatabase(IMatrixDB matrixDb)
        {
            MatrixDb = matrixDb;
        }

        /// <summary>
        /// Gets the matrix database.
        /// </summary>
        private IMatrixDB MatrixDb { get; }

        /// <summary>
        /// Gets the chemicals.
        /// </summary>
        public IEnumerable<DbChemical> GetChemicals()
        {
            // Materialised into a list so callers enumerate a snapshot rather than the live
            // database query.
            return MatrixDb.GetChemicalList().ToList();
        }

        /// <summary>
        /// Adds a chemical
        /// </summary>
        /// <paramname="name">The name.</param>
        /// <paramname="healthHazard">The health hazard.</param>
        /// <paramname="flammability">The flammability.</param>
        /// <paramname="reactivity">The reactivity.</param>
        /// <paramname="file">The file.</param>
        /// <paramname="customSpecialHazrd">The custom special hazrd.</param>
        /// <paramname="avoidWater">if set to <c>true</c> [avoid water].</param>
        /// <paramname="isOxidizer">if set to <c>true</c> [is oxidizer].</param>
        /// <paramname="isSimpleAsphyxiant">if set to <c>true</c> [is simple asphyxiant].</param>
        /// <paramname="isCorrosive">if set to <c>true</c> [is corrosive].</param>
        /// <paramname="isPoisonous">if set to <c>true</c> [is poisonous].</param>
        /// <paramname="isCryogenic">if set to <c>true</c> [is cryogenic].</param>
        /// <paramname="isRadioactive">if set to <c>true</c> [is radioactive].</param>
        /// <paramname="isAcid">if set to <c>true</c> [is acid].</param>
        /// <paramname="isAlkaline">if set to <c>true</c> [is alkaline].</param>
        /// <paramname="isCombustionToxic">if set to <c>true</c> [is combustion toxic].</param>
        public int Add(
                        string name,
                        int healthHazard,
                        int flammability,
                        int reactivity,
                        string file,
                        string customSpecialHazrd,
                        bool avoidWater,
                        bool isOxidizer,
                        bool isSimpleAsphyxiant,
                        bool isCorrosive,
                        bool isPoisonous,
                        bool isCryogenic,
                        bool isRadioactive,
                        bool isAcid,
                        bool isAlkaline,
                        bool isCombustionToxic)
        {
            // The new row is filled in through the ref parameter; its key is only valid after the
            // call returns.
            var chemical = default(DbChemical);
            MatrixDb.NewChemical(
                ref chemical,
                name,
                healthHazard,
                flammability,
                reactivity,
                file,
                customSpecialHazrd,
                avoidWater,
                isOxidizer,
                isSimpleAsphyxiant,
                isCorrosive,
                isPoisonous,
                isCryogenic,
                isRadioactive,
                isAcid,
                isAlkaline,
                isCombustionToxic);
            return chemical.ChemicalKey;
        }

        /// <summary>
        /// Updates the specified id.
        /// </summary>
        /// <paramname="id">The id.</param>
        /// <paramname="name">The name.</param>
        /// <paramname="healthHazard">The health hazard.</param>
        /// <paramname="flammability">The flammability.</param>
        /// <paramname="reactivity">The reactivity.</param>
        /// <paramname="file">The file.</param>
        /// <paramname="customSpecialHazrd">The custom special hazrd.</param>
        /// <paramname="avoidWater">if set to <c>true</c> [avoid water].</param>
        /// <paramname="isOxidizer">if set to <c>true</c> [is oxidizer].</param>
        /// <paramname="isSimpleAsphyxiant">if set to <c>true</c> [is simple asphyxiant].</param>
        /// <paramname="isCorrosive">if set to <c>true</c> [is corrosive].</param>
        /// <paramname="isPoisonous">if set to <c>true</c> [is poisonous].</param>
        /// <paramname="isCryogenic">if set to <c>true</c> [is cryogenic].</param>
        /// <paramname="isRadioactive">if set to <c>true</c> [is radioactive].</param>
        /// <paramname="isAcid">if set to <c>true</c> [is acid].</param>
        /// <paramname="isAlkaline">if set to <c>true</c> [is alkaline].</param>
        /// <paramname="isCombustionToxic">if set to <c>true</c> [is combustion toxic].</param>
        public void Update(
                            int id,
                            string name,
                            int healthHazard,
                            int flammability,
                            int reactivity,
                            string file,
                            string customSpecialHazrd,
                            bool avoidWater,
                            bool isOxidizer,
                            bool isSimpleAsphyxiant,
                            bool isCorrosive,
                            bool isPoisonous,
                            bool isCryogenic,
                            bool isRadioactive,
                            bool isAcid,
                            bool isAlkaline,
                            bool isCombustionToxic)
        {
            var chemical = default(DbChemical);
            // An unknown id does nothing: no row is created and no error is raised.
            if (MatrixDb.GetChemical(ref chemical, id))
            {
                // Every field is replaced, so callers must pass the full current record, not just
                // the changed values.
                chemical.Name = name;
                chemical.HealthHazard = healthHazard;
                chemical.Flammability = flammability;
                chemical.Reactivity = reactivity;
                chemical.File = file;
                chemical.CustomSpecialHazard = customSpecialHazrd;
                chemical.AvoidWater = avoidWater;
                chemical.IsOxidizer = isOxidizer;
                chemical.IsSimpleAsphyxiant = isSimpleAsphyxiant;
                chemical.IsCorrosive = isCorrosive;
                chemical.IsPoisonous = isPoisonous;
                chemical.IsCryogenic = isCryogenic;
                chemical.IsRadioactive = isRadioactive;
                chemical.IsAcid = isAcid;
                chemical.IsAlkaline = isAlkaline;
                chemical.IsCombustionToxic = isCombustionToxic;
                // Written back only after all fields are set, in a single write.
                MatrixDb.WriteChemical(ref chemical);
            }
        }

        /// <summary>
        /// Deletes the specified id.
        /// </summary>
        /// <paramname="id">The id.</param>
        public void Delete(int id)
        {
            var chemical = default(DbChemical);
            // Deleting an id that is not present is silently ignored, so repeated deletes are
            // harmless.
            if (MatrixDb.GetChemical(ref chemical, id))
            {
                MatrixDb.DeleteChemical(ref chemical);
            }
        }
    }
}
