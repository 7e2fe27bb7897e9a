/*
 * Named, typed game values that register with NamedVariableManager when constructed and can be
 * looked up by name. NamedVariable stores its own value, NamedVariableRef goes through supplied
 * get and set delegates, and both fire a change event only on real changes. ProcessedNamedVariable
 * combines modifier results into ProcessedValue without touching the stored value.
 */
using System;
using System.Collections.Generic;


// non generic stuffs
public abstract class NamedVariableBase
{
	protected string name;
	public string Name { get { return name; } }

	protected Type variableType;
	public Type VariableType { get { return variableType; } }
}

// anonymous value type
public abstract class NamedVariableType<T> : NamedVariableBase, IDisposable
{
	/// <summary>
	/// Removes this variable from the manager; reading Instance here creates the manager if none
	/// exists yet.
	/// </summary>
	public void Dispose()
	{
		MonoSingletonAuto<NamedVariableManager>.Instance.DeRegister<T>(this);
	}

	/// <summary>
	/// This constructor skips registration and leaves name and variableType null.
	/// </summary>
	protected NamedVariableType() { }
	protected NamedVariableType(string _name)
	{
		name = _name;
		variableType = typeof(T);
		MonoSingletonAuto<NamedVariableManager>.Instance.Register<T>(this);
	}
	
	/// <summary>
	/// Looks the variable up by name through the manager; the implicit string conversions below
	/// call this and cast the result.
	/// </summary>
	public static NamedVariableType<T> Get(string name) { return MonoSingletonAuto<NamedVariableManager>.Instance.Get<T>(name); }

	public virtual T Value
	{
		get { return default(T); }
		set { }
	}
}

public class NamedVariable<T> : NamedVariableType<T>
{
	protected T value;

	protected NamedVariable() { }
	public NamedVariable(string _name) : base(_name) { }

	protected event NamedVariableChangedNotification<T> changedNotification;

	public override T Value
	{
		get { return value; }
		set 
		{
			// Writes equal to the current value are ignored, so listeners hear only real changes,
			// given the new and the previous value.
			if(!EqualityComparer<T>.Default.Equals(this.value, value))
			{
				T prevValue = this.value;
				this.value = value;

				if(changedNotification != null)
				{
					changedNotification(name, this.value, prevValue);
				}
			}
		}
	}

	public void RegisterChangedNotification(NamedVariableChangedNotification<T> function)
	{
		// Removing before adding keeps a single subscription per delegate, however often it is
		// registered.
		changedNotification -= function;
		changedNotification += function;
	}

	public void RemoveChangedNotification(NamedVariableChangedNotification<T> function)
	{
		changedNotification -= function;
	}

	/// <summary>
	/// If the name is registered to a different subclass, the cast throws InvalidCastException.
	/// </summary>
	public static implicit operator NamedVariable<T>(string name) { return (NamedVariable<T>)Get(name); }
}

public class NamedVariableRef<T> : NamedVariableType<T>
{
	protected NamedVariableRefSet<T> setFunction;
	protected NamedVariableRefGet<T> getFunction;

	protected NamedVariableRef() { }
	public NamedVariableRef(string _name, NamedVariableRefSet<T> _setFunction, NamedVariableRefGet<T> _getFunction) : base(_name)
	{
		setFunction = _setFunction;
		getFunction = _getFunction;
	}

	protected event NamedVariableChangedNotification<T> changedNotification;

	public override T Value
	{
		get
		{
			if(getFunction != null)
			{
				return getFunction();
			}

			return default(T);
		}

		set 
		{
			// The comparison reads through getFunction, so without one every write is compared
			// with default(T). The event reports a fresh read, which may differ from what was
			// written.
			if(setFunction != null && !EqualityComparer<T>.Default.Equals(Value, value))
			{
				T prevValue = Value;
				setFunction(value);

				if(changedNotification != null)
				{
					changedNotification(name, Value, prevValue);
				}
			}
		}
	}

	public void RegisterChangedNotification(NamedVariableChangedNotification<T> function)
	{
		changedNotification -= function;
		changedNotification += function;
	}

	public void RemoveChangedNotification(NamedVariableChangedNotification<T> function)
	{
		changedNotification -= function;
	}

	public static implicit operator NamedVariableRef<T>(string name) { return (NamedVariableRef<T>)Get(name); }
}

public abstract class ProcessedNamedVariable<T> : NamedVariable<T>, IProcessedNamedVariable, IProcessedNamedVariable<T>
{
	protected abstract T Add(T a, T b);
	protected abstract T	Subtract(T a, T b);

	protected	ProcessedNamedVariable( )	{ }
	public		ProcessedNamedVariable( string _name ) : base( _name )	{ }

	protected event NamedVariableModifier<T> modifiers;

	public void RegisterModifier(NamedVariableModifier<T> modifier)
	{
		modifiers -= modifier;
		modifiers += modifier;
	}

	public void RemoveModifier(NamedVariableModifier<T> modifier)
	{
		modifiers -= modifier;
	}

	public void TryRemoveModifier(System.Delegate modifier)
	{
		if(modifiers != null)
		{
			foreach(System.Delegate localfunction in modifiers.GetInvocationList())
			{
				// Matches on Target and removes each registered entry that matches.
				if(localfunction.Target == modifier.Target)
				{
					RemoveModifier(localfunction as NamedVariableModifier<T>);
				}
			}
		}
	}

	public T ProcessedValue
	{
		get
		{
			if(modifiers != null)
			{
				T _value = value;

				foreach(System.Delegate function in modifiers.GetInvocationList())
				{
					T result = (T) function.DynamicInvoke(new object[] { name, value });

					// Each modifier sees the raw value and only its difference from it is added,
					// so modifiers stack instead of chaining: raw 10 with modifiers returning 15
					// and 8 gives 10 + 5 - 2 = 13.
					_value = Add(_value, Subtract(result, value));
				}

				return _value;
			}

			return value;
		}
	}

	public static implicit operator ProcessedNamedVariable<T>(string name) { return (ProcessedNamedVariable<T>)Get(name); }
}
