/*
 * Choices for JSON container kind, array or object, and text layout.
 */
namespace SimpleJSON
{
    public enum JSONContainerType
    {
        Array = 0,
        Object = 1,
    }

    public enum JSONTextMode
    {
        Compact = 0,
        Indent = 1,
    }
}
