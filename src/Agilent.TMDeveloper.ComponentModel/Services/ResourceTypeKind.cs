using System;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// Stands in a resource dictionary for a resource that is known by its type only: the expression
    /// evaluator acquires the resource itself when the expression first uses it
    /// (see <see cref="ExpressionEvaluatorBase.GetDynamicResource"/>).
    /// </summary>
    public class ResourceTypeKind
    {
        private readonly Type m_Type;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">The type of the resource.</param>
        public ResourceTypeKind(Type type)
        {
            m_Type = type;
        }

        /// <summary>
        /// Gets the type of the resource.
        /// </summary>
        public Type Type
        {
            get { return m_Type; }
        }
    }
}
