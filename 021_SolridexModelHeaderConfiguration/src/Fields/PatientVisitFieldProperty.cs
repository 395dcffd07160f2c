namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// The patient visit's (appointment's) fields. Members with the value of an earlier member are
    /// other names of that property; the first name is the one written.
    /// </summary>
    public enum PatientVisitFieldProperty
    {
        URI,
        AccountNumber,
        AdmitDate,
        AdmitDatetime = AdmitDate,
        DeparmentDate,
        DischargeDate,
        DischargeDatetime = DischargeDate,
        AppointmentDate,
        AppointmentQueryDate = AppointmentDate,
        AppointmentDateAndTime,
        AppointmentDatetime = AppointmentDateAndTime,
        AppointmentTimeStamp = AppointmentDateAndTime,
        AppointmentTime,
        AdmittingPhysician,
        AdmittingPhysicianName = AdmittingPhysician,
        AttendingPhysician,
        AttendingDoctor = AttendingPhysician,
        AttendingPhysicianName = AttendingPhysician,
        ConsultingPhysician,
        ConsultingPhysicianName = ConsultingPhysician,
        PrimaryCarePhysician,
        PrimaryCarePhysicianName = PrimaryCarePhysician,
        ReferringPhysician,
        ReferringPhysicianName = ReferringPhysician,
        Bed,
        Floor,
        ClientLocationId,
        ClientLocationAccount = ClientLocationId,
        ClientLocationName,
        LocationName = ClientLocationName,
        Description,
        OrderNumber,
        PatientAge,
        Age = PatientAge,
        PatientClass,
        PatientType,
        /// <summary>
        /// The resource (user) the visit is scheduled with, by its id.
        /// </summary>
        SchedulingResource,
        SchedulingResourceId = SchedulingResource,
        ResourceId = SchedulingResource,
        SchedulingProvider1 = SchedulingResource,
        /// <summary>
        /// The scheduled resource's name.
        /// </summary>
        SchedulingResourceName,
        Resource = SchedulingResourceName,
        SchedulingProvider2 = SchedulingResourceName,
        /// <summary>
        /// The number of dictations attached to the visit.
        /// </summary>
        DictationCount,
        QueryKeyAttachment = DictationCount,
        UserField1,
        SchedulingUserField1 = UserField1,
        UserField2,
        SchedulingUserField2 = UserField2,
        UserField3,
        SchedulingUserField3 = UserField3,
        UserField4,
        SchedulingUserField4 = UserField4,
        UserField5,
        SchedulingUserField5 = UserField5,
    }
}
