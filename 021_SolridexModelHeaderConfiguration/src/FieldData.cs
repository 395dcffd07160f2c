namespace Solridex.Model.HeaderConfiguration
{
    /// <summary>
    /// A field with its value. Equal when field and value are equal, whatever the subclass.
    /// </summary>
    public class FieldData
    {
        public Field Field { get; set; }

        public IData Data { get; set; }

        public override bool Equals(object obj)
        {
            return obj is FieldData other && Equals(other.Field, Field) && Equals(other.Data, Data);
        }

        public override int GetHashCode()
        {
            return (Field?.GetHashCode() ?? 0) ^ (Data?.GetHashCode() ?? 0);
        }
    }
}
