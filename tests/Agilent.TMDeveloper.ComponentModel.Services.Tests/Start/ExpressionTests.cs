/*
 * Tests the expression service of a BaseServiceManager, which compiles Boolean expressions in C#
 * or Basic over a table of named resources. The tests build evaluators, change the resource
 * objects afterwards and evaluate again, showing that evaluation reads the current values rather
 * than those at creation. Compilation errors are expected as ExpressionCompilationException when
 * the evaluator is created. One case compiles several expressions in one call and passes a
 * resource by its type, so that it is taken from the default service provider.
 */
using System.Collections;
using System.Collections.Generic;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Runtime;
using Agilent.TMFramework.ComponentModel.Utility;
using Xunit;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// An instrument an expression reads.
	/// </summary>
	public class Meter
	{
		public double Reading { get; set; }
	}

	/// <summary>
	/// ExpressionManager compiles Boolean C# and Basic expressions over named resources and evaluates them.
	/// </summary>
	public class ExpressionTests
	{
		[Fact]
		public void ExpressionOverTwoResourcesEvaluatesTrueAndFalse()
		{
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				IExpressionService expressions = (IExpressionService)mgr.GetService(typeof(IExpressionService));
				Meter meter = new Meter { Reading = 3.0 };
				Hashtable resources = new Hashtable { { "meter", meter }, { "limit", 5.0 } };

				IExpressionEvaluator evaluator = expressions.CreateExpressionEvaluator(null, "meter.Reading < limit", CodeLanguage.CSharp, resources);
				Assert.True(evaluator.Evaluate());
				// The evaluator keeps the meter object, so raising its reading to 7.0, above the
				// limit of 5.0, makes the same evaluator return false.
				meter.Reading = 7.0;
				Assert.False(evaluator.Evaluate());
				Assert.Equal("meter.Reading < limit", evaluator.Expression);
			}
		}

		[Fact]
		public void MalformedExpressionThrowsExpressionCompilationException()
		{
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				IExpressionService expressions = (IExpressionService)mgr.GetService(typeof(IExpressionService));
				Hashtable resources = new Hashtable { { "meter", new Meter() } };

				// The error shows up when the evaluator is created, so no evaluator is returned.
				Assert.Throws<ExpressionCompilationException>(() =>
					expressions.CreateExpressionEvaluator(null, "meter.Reading <", CodeLanguage.CSharp, resources));
			}
		}

		// Basic is compiled by the vbnc on PATH (stubs/vbnc here).
		[Fact]
		public void BasicExpressionEvaluatesTrueAndFalseAndAMalformedOneThrows()
		{
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				IExpressionService expressions = (IExpressionService)mgr.GetService(typeof(IExpressionService));
				Meter meter = new Meter { Reading = 4.98 };
				Hashtable resources = new Hashtable { { "meter", meter } };

				// 4.98 lies between 4.9 and 5.1, so the first evaluation is true; 5.2 is above
				// 5.1, so the second is false.
				IExpressionEvaluator evaluator = expressions.CreateExpressionEvaluator(null, "meter.Reading > 4.9 AndAlso meter.Reading < 5.1", CodeLanguage.Basic, resources);
				Assert.True(evaluator.Evaluate());
				meter.Reading = 5.2;
				Assert.False(evaluator.Evaluate());
				Assert.Throws<ExpressionCompilationException>(() =>
					expressions.CreateExpressionEvaluator(null, "meter.Reading > 5.0 AndAlso", CodeLanguage.Basic, resources));
			}
		}

		// Expressions compiled together evaluate each on its own; a resource given by its type is the service of
		// that type from the default service provider.
		[Fact]
		public void ExpressionsCompiledTogetherEvaluateEachOverItsResources()
		{
			using (BaseServiceManager mgr = new BaseServiceManager())
			{
				Assert.Same(mgr, TmDefaultServiceProvider.DefaultServiceProvider);
				// LogStackFrame is set on this manager's results manager, so "logged" being true
				// shows that the typed resource resolves to it.
				mgr.ResultsManager.LogStackFrame = true;
				IExpressionService expressions = (IExpressionService)mgr.GetService(typeof(IExpressionService));
				Meter meter = new Meter { Reading = 3.0 };
				Hashtable resources = new Hashtable { { "meter", meter }, { "results", new ResourceTypeKind(typeof(ResultsManager)) } };

				IDictionary<string, IExpressionEvaluator> evaluators = expressions.CreateExpressionEvaluator(null,
					new Dictionary<string, string> { { "low", "meter.Reading < 5" }, { "logged", "results.LogStackFrame" } },
					CodeLanguage.CSharp, resources);
				Assert.True(evaluators["low"].Evaluate());
				Assert.True(evaluators["logged"].Evaluate());
				meter.Reading = 7.0;
				Assert.False(evaluators["low"].Evaluate());
				// Changing the meter affects only "low"; "logged" keeps its answer.
				Assert.True(evaluators["logged"].Evaluate());
			}
		}
	}
}
