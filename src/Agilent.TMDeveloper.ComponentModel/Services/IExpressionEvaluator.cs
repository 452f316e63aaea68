namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// A compiled Boolean expression, as made by the <see cref="IExpressionService"/>.
    /// </summary>
    public interface IExpressionEvaluator
    {
        /// <summary>
        /// Evaluates the expression over its resources.
        /// </summary>
        /// <returns>The value of the expression.</returns>
        bool Evaluate();

        /// <summary>
        /// Gets the text of the expression.
        /// </summary>
        string Expression { get; }
    }
}
