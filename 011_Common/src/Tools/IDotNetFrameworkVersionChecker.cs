namespace Common.Tools
{
    /// <summary>
    /// Checks the installed .NET Framework; handed on to the exit offer.
    /// </summary>
    public interface IDotNetFrameworkVersionChecker
    {
    }
}
