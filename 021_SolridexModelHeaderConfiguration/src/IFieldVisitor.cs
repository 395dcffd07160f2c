using Solridex.Model.HeaderConfiguration.Fields;

namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// One Visit per kind of field; Field.ApplyVisitor calls the one its source names.
    /// </summary>
    public interface IFieldVisitor<TResult>
    {
        TResult Visit(HeaderField field);

        TResult Visit(PatientField field);

        TResult Visit(PatientVisitField field);

        TResult Visit(OrderField field);

        TResult Visit(UnknownField field);
    }

    /// <summary>
    /// As IFieldVisitor&lt;TResult&gt;, with a state handed to every Visit.
    /// </summary>
    public interface IFieldVisitor<TResult, TState>
    {
        TResult Visit(HeaderField field, TState state);

        TResult Visit(PatientField field, TState state);

        TResult Visit(PatientVisitField field, TState state);

        TResult Visit(OrderField field, TState state);

        TResult Visit(UnknownField field, TState state);
    }
}
