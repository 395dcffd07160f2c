/*
 * Holds maximum character lengths for patient and patient-visit fields as int constants, plus a
 * nullable default that is set to null.
 */
using Solridex.Model.HeaderConfiguration.Fields;
using Solridex.Model.Metadata;

namespace Solridex.InSync
{
    /// <summary>
    /// A class that contains all the constant values of max lengths.
    /// </summary>
    public static class FieldLengths
    {
        #region Constants

        /// <summary>
        /// This is a static field rather than a const, so it is read at run time and can be
        /// reassigned.
        /// </summary>
        public static int? DEFAULT_MAX_LENGTH = null;

        #region Patient Fields

        public const int PATIENT_FULL_NAME_MAX_LENGTH = 100;
        public const int PATIENT_CODE_MAX_LENGTH = 20;
        /// <summary>
        /// The gender limit allows a single character.
        /// </summary>
        public const int PATIENT_GENDER_MAX_LENGTH = 1;

        #endregion

        #region Patient Visit Fields

        public const int ORDER_NUMBER_MAX_LENGTH = 50;
        public const int ACCOUNT_NUMBER_MAX_LENGTH = 50;
        public const int USER_FIELD_MAX_LENGTH = 100;
        public const int FLOOR_MAX_LENGTH = 50;
        public const int BED_MAX_LENGTH = 20;
        public const int DESCRIPTION_MAX_LENGTH = 30;
        #endregion

        #endregion
    }
}
