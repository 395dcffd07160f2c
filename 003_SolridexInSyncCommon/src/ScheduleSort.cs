namespace Solridex.InSync.Common
{
    public enum ScheduleSort
    {
        AppointmentTime = 0,
        PatientFullName = 1,
        PatientLastFirst = 2,
        PatientFirstLast = 3
    }

    public static class ScheduleSortExtensions
    {
        /// <summary>
        /// Text for each sort choice. A value outside 0 to 3 throws, with the message passed as the
        /// parameter name.
        /// </summary>
        public static string ToDisplayText(this ScheduleSort value)
        {
            switch (value)
            {
                case ScheduleSort.AppointmentTime:
                    return "Appointment Time";
                case ScheduleSort.PatientFullName:
                    return "Patient Full Name";
                case ScheduleSort.PatientLastFirst:
                    return "Patient Last Name, Patient First Name";
                case ScheduleSort.PatientFirstLast:
                    return "Patient First Name, Patient Last Name";
                default:
                    throw new System.ArgumentOutOfRangeException("Unknown Schedule Sort");
            }
        }
    }
}
