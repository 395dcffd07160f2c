/*
 * Lists schedule sort orders and gives each one a user-facing label.
 */
namespace Solridex.InSync.Common
{
    public enum ScheduleSort
    {
        StartTime = 0,
        PatientName_FullName = 1,
        PatientName_LastName = 2,
        PatientName_FirstName = 3
    }

    public static class ScheduleSortExtensions
    {
        /// <summary>
        /// Returns the label for each order; the two name-based orders spell out their key
        /// sequence, last then first or first then last. Unlisted values throw
        /// ArgumentOutOfRangeException, with the text passed as its parameter name.
        /// </summary>
        public static string ToDisplayText(this ScheduleSort value)
        {
            switch (value)
            {
                case ScheduleSort.StartTime:
                    return "Appointment Time";
                case ScheduleSort.PatientName_FullName:
                    return "Patient Full Name";
                case ScheduleSort.PatientName_LastName:
                    return "Patient Last Name, Patient First Name";
                case ScheduleSort.PatientName_FirstName:
                    return "Patient First Name, Patient Last Name";
                default:
                    throw new System.ArgumentOutOfRangeException("Unknown Schedule Sort");
            }
        }
    }
}
