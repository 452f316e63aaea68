namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// The languages an expression given to the <see cref="IExpressionService"/> can be written in.
    /// </summary>
    public enum CodeLanguage
    {
        /// <summary>
        /// C#, compiled with the CSharpCodeProvider.
        /// </summary>
        CSharp,

        /// <summary>
        /// Visual Basic, compiled with the VBCodeProvider.
        /// </summary>
        Basic
    }
}
