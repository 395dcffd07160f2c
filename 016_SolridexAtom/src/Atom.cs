/*
 * Models Atom people and text constructs: Person holds an optional name, and Text is an abstract
 * base whose only subclass here, PlainText, wraps a string. Implicit conversions from string let a
 * plain string be assigned wherever Text or PlainText is expected.
 */
namespace Solridex.Atom
{
    public class Person
    {
        public Person()
        {
        }

        public Person(string name)
        {
            Name = name;
        }
        public string Name { get; set; }
        public static readonly Person Unknown = new Person("Unknown");
    }

    public class PlainText : Text
    {
        public PlainText(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public static implicit operator PlainText(string text)
        {
            return new PlainText(text);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public abstract class Text
    {
        public static implicit operator Text(string text)
        {
            return new PlainText(text);
        }
    }

}
