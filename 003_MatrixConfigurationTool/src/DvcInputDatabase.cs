using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Reads and writes the inputs of the digital voice command. The emergency and page
    /// push-button inputs are fixed: their type can't change and they can't be deleted.
    /// </summary>
    internal sealed class DvcInputDatabase
    {
        private const int EMERGENCY_PB_INPUT = 1035;
        private const int PAGE_PB_INPUT = 1037;

        public DvcInputDatabase(IMatrixDB matrixDb)
        {
            MatrixDb = matrixDb;
        }

        private IMatrixDB MatrixDb { get; }

        public IEnumerable<DbDvcInput> GetDvcInputs()
        {
            return MatrixDb.GetDvcInputList().ToList();
        }

        public bool CanUpdateInputType(int input)
        {
            return !input.In(EMERGENCY_PB_INPUT, PAGE_PB_INPUT);
        }

        /// <summary>
        /// Only sequence inputs are deleted, so the panel's own inputs (listed or not) stay; an input
        /// that an audio group plays from is kept.
        /// </summary>
        public bool CanDelete(int input)
        {
            return input.InRange(DbDvcInput.MinSequenceInput, DbDvcInput.MaxSequenceInput) && MatrixDb.GetAudioGroupList().ToList().All(g => g.Input != input);
        }

        public void Delete(int input)
        {
            var dvcInput = new DbDvcInput { Input = input };
            MatrixDb.DeleteDvcInput(ref dvcInput);
        }

        /// <summary>
        /// Updates the input's row, or adds it when there is none.
        /// </summary>
        public void Write(int input, int priority, string description, DbDvcInputInputTypeEnum inputType)
        {
            var dvcInput = new DbDvcInput { Input = input, Priority = priority, Description = description, InputType = (int)inputType };
            if (!MatrixDb.WriteDvcInput(ref dvcInput))
            {
                MatrixDb.NewDvcInput(ref dvcInput, description, input, priority, (int)inputType);
            }
        }
    }
}
