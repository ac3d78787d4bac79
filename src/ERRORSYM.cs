namespace Pelnorex
{
    /// <summary>
    /// A type that could not be found. With a parent it prints as parent.ErrorName&lt;args&gt;;
    /// without one it is the plain error type.
    /// </summary>
    internal class ERRORSYM : TYPESYM
    {
        internal string ErrorName;
        internal TypeArray TypeArguments;
    }
}
