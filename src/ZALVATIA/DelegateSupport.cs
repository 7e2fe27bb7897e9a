using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZALVATIA
{
	/// <summary>
	/// Calls reflected methods through delegates registered ahead of time (so that AOT platforms
	/// need no runtime code generation), and through reflection when none is registered.
	/// </summary>
	public static class DelegateSupport
	{
		private static Dictionary<Type, Func<object, object[], Delegate, object>> delegateInvokers = new Dictionary<Type, Func<object, object[], Delegate, object>>();
		private static Dictionary<Type, Dictionary<string, Func<object, object[], object>>> setMethods = new Dictionary<Type, Dictionary<string, Func<object, object[], object>>>();

		public static void RegisterActionType<T1, T2>(Func<object, object[], Delegate, object> invoker)
		{
			delegateInvokers[typeof(Action<T1, T2>)] = invoker;
		}

		public static void RegisterFunctionType<T1, TResult>(Func<object, object[], Delegate, object> invoker)
		{
			delegateInvokers[typeof(Func<T1, TResult>)] = invoker;
		}

		public static void RegisterSetMethod<T>(string propertyName, Func<object, object[], object> setter)
		{
			Dictionary<string, Func<object, object[], object>> typeSetMethods;
			if (!setMethods.TryGetValue(typeof(T), out typeSetMethods))
			{
				typeSetMethods = new Dictionary<string, Func<object, object[], object>>();
				setMethods[typeof(T)] = typeSetMethods;
			}
			typeSetMethods[propertyName] = setter;
		}

		/// <summary>
		/// Calls method on target with args, through a setter registered for the target's type and
		/// the property that method sets, or else through reflection.
		/// </summary>
		public static object FastInvoke(MethodInfo method, object target, object[] args)
		{
			if (target != null && method.Name.StartsWith("set_", StringComparison.Ordinal))
			{
				Dictionary<string, Func<object, object[], object>> typeSetMethods;
				Func<object, object[], object> setter;
				if (setMethods.TryGetValue(target.GetType(), out typeSetMethods) && typeSetMethods.TryGetValue(method.Name.Substring(4), out setter))
				{
					return setter(target, args);
				}
			}
			return method.Invoke(target, args);
		}
	}
}
