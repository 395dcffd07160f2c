/*
 * Describes one dictation log column by its Id, its binding string and a flag marking whether it
 * is a PHI column.
 */
namespace Solridex.InSync.Subsystems.Preferences
{
    public class DictationLogColumn
    {
        #region Constructors

        /// <summary>
        /// Parameters share the property names, so the this. qualifiers are what send each value to
        /// its property; without them each parameter would be assigned to itself.
        /// </summary>
        public DictationLogColumn(string Id, string ColumnBinding, bool IsPHIColumn)
        {
            this.Id = Id;
            this.ColumnBinding = ColumnBinding;
            this.IsPHIColumn = IsPHIColumn;
        }

        #endregion Constructors

        #region Properties

        public string Id { get; set; }
        public string ColumnBinding { get; set; }
        public bool IsPHIColumn { get; set; }

        #endregion Properties
    }
}
