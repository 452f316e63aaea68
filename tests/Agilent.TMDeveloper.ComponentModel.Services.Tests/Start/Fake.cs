using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Agilent.TMDeveloper.ComponentModel.Services.Tests.Start
{
	/// <summary>
	/// Stands in for an interface of the host: each call is answered by a function of the method name and arguments.
	/// </summary>
	internal sealed class Fake<T> : RealProxy
	{
		private readonly Func<string, object[], object> m_answer;

		/// <summary>
		/// The transparent proxy is of type T, so T has to be an interface the proxy can stand for.
		/// </summary>
		private Fake(Func<string, object[], object> answer) : base(typeof(T))
		{
			m_answer = answer;
		}

		public static T Of(Func<string, object[], object> answer)
		{
			return (T)new Fake<T>(answer).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			// Whatever the answer function returns becomes the call's result, with no out
			// arguments. A call returning a value type therefore needs a value of that type.
			return new ReturnMessage(m_answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
		}
	}
}
