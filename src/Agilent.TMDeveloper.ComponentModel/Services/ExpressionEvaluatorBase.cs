using System.Collections;
using Agilent.TMFramework.ComponentModel.Utility;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// Base class of the expression evaluators that the <see cref="ExpressionManager"/> generates and compiles:
    /// a generated evaluator overrides <see cref="Evaluate"/> and <see cref="Expression"/>, and reads each of its
    /// resources through a generated property from <see cref="Resources"/> or <see cref="GetDynamicResource"/>.
    /// </summary>
    public class ExpressionEvaluatorBase : IExpressionEvaluator
    {
        /// <summary>
        /// Evaluator of the constant expression "true".
        /// </summary>
        private static readonly ExpressionEvaluatorBase m_TrueExpressionEvaluator = new ExpressionEvaluatorBase(true);

        /// <summary>
        /// Evaluator of the constant expression "false".
        /// </summary>
        private static readonly ExpressionEvaluatorBase m_FalseExpressionEvaluator = new ExpressionEvaluatorBase(false);

        /// <summary>
        /// Value of a constant expression.
        /// </summary>
        private readonly bool m_Value;

        /// <summary>
        /// Text of a constant expression.
        /// </summary>
        private readonly string m_Expression;

        /// <summary>
        /// The named resources the expression reads.
        /// </summary>
        private IDictionary m_Resources;

        /// <summary>
        /// The source code the evaluator was compiled from.
        /// </summary>
        private string m_GeneratedCode;

        /// <summary>
        /// Constructor used by derived (generated) evaluators.
        /// </summary>
        protected ExpressionEvaluatorBase()
        {
        }

        /// <summary>
        /// Constructor of a constant evaluator.
        /// </summary>
        /// <param name="value">The value of the constant expression.</param>
        private ExpressionEvaluatorBase(bool value)
        {
            m_Value = value;
            m_Expression = value ? "true" : "false";
        }

        /// <summary>
        /// Gets an evaluator whose expression is always true.
        /// </summary>
        public static IExpressionEvaluator TrueExpressionEvaluator
        {
            get { return m_TrueExpressionEvaluator; }
        }

        /// <summary>
        /// Gets an evaluator whose expression is always false.
        /// </summary>
        public static IExpressionEvaluator FalseExpressionEvaluator
        {
            get { return m_FalseExpressionEvaluator; }
        }

        /// <summary>
        /// Evaluates the expression over its resources.
        /// </summary>
        /// <returns>The value of the expression.</returns>
        public virtual bool Evaluate()
        {
            return m_Value;
        }

        /// <summary>
        /// Gets the text of the expression.
        /// </summary>
        public virtual string Expression
        {
            get { return m_Expression; }
        }

        /// <summary>
        /// Gets or sets the source code the evaluator was compiled from.
        /// </summary>
        public string GeneratedCode
        {
            get { return m_GeneratedCode; }
            set { m_GeneratedCode = value; }
        }

        /// <summary>
        /// Gives the evaluator the named resources its expression reads.
        /// </summary>
        /// <param name="resources">The resources, keyed by the names the expression uses.</param>
        public void Initialize(IDictionary resources)
        {
            m_Resources = resources;
        }

        /// <summary>
        /// Gets the named resources the expression reads.
        /// </summary>
        protected IDictionary Resources
        {
            get { return m_Resources; }
        }

        /// <summary>
        /// Acquires a resource that the resources name by a <see cref="ResourceTypeKind"/>: the service of that
        /// type from the default service provider.
        /// </summary>
        /// <param name="name">The name of the resource.</param>
        /// <returns>The resource, or null if there is no default service provider or it has no such service.</returns>
        protected object GetDynamicResource(string name)
        {
            return TmDefaultServiceProvider.GetService(((ResourceTypeKind)m_Resources[name]).Type);
        }
    }
}
