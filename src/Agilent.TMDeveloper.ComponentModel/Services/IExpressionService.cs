using System;
using System.Collections;
using System.Collections.Generic;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
	/// <summary>
	/// A service that compiles Boolean expressions into evaluators. An expression may use resource variables: named
	/// instruments, components or collections of elements.
	/// </summary>
	public interface IExpressionService
	{
		/// <summary>
		/// Creates an evaluator for an expression.
		/// </summary>
		/// <param name="system">The object the expression is evaluated for.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="language">The language of the expression.</param>
		/// <param name="resources">The resource variables of the expression, by name.</param>
		/// <returns>The evaluator.</returns>
		IExpressionEvaluator CreateExpressionEvaluator(object system, string expression, CodeLanguage language, IDictionary resources);

		/// <summary>
		/// Creates an evaluator for an expression, derived from the given evaluator type.
		/// </summary>
		/// <param name="system">The object the expression is evaluated for.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="language">The language of the expression.</param>
		/// <param name="resources">The resource variables of the expression, by name.</param>
		/// <param name="baseEvaluator">The type the compiled evaluator derives from.</param>
		/// <returns>The evaluator.</returns>
		IExpressionEvaluator CreateExpressionEvaluator(object system, string expression, CodeLanguage language, IDictionary resources, Type baseEvaluator);

		/// <summary>
		/// Creates evaluators for named expressions.
		/// </summary>
		/// <param name="system">The object the expressions are evaluated for.</param>
		/// <param name="expressions">The expressions, by name.</param>
		/// <param name="language">The language of the expressions.</param>
		/// <param name="resources">The resource variables of the expressions, by name.</param>
		/// <returns>The evaluators, by the names of the expressions.</returns>
		IDictionary<string, IExpressionEvaluator> CreateExpressionEvaluator(object system, IDictionary<string, string> expressions, CodeLanguage language, IDictionary resources);

		/// <summary>
		/// Creates evaluators for named expressions, derived from the given evaluator type.
		/// </summary>
		/// <param name="system">The object the expressions are evaluated for.</param>
		/// <param name="expressions">The expressions, by name.</param>
		/// <param name="language">The language of the expressions.</param>
		/// <param name="resources">The resource variables of the expressions, by name.</param>
		/// <param name="baseEvaluator">The type the compiled evaluators derive from.</param>
		/// <returns>The evaluators, by the names of the expressions.</returns>
		IDictionary<string, IExpressionEvaluator> CreateExpressionEvaluator(object system, IDictionary<string, string> expressions, CodeLanguage language, IDictionary resources, Type baseEvaluator);
	}
}
