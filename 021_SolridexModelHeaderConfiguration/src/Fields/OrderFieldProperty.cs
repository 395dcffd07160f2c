namespace Solridex.Model.HeaderConfiguration.Fields
{
    /// <summary>
    /// The order's fields. Members with the value of an earlier member are other names of that
    /// property; the first name is the one written.
    /// </summary>
    public enum OrderFieldProperty
    {
        URI,
        OrderNumber,
        AccessionNumber,
        PlacerNumber = AccessionNumber,
        Description,
        OrderDescription = Description,
        OrderingPhysician,
        OrderingDoctor = OrderingPhysician,
        OrderStatus,
        OrderStatusCode = OrderStatus,
        DateObserved,
    }
}
