using System;

/// <summary>
/// Delegate for changed notifications
/// </summary>
public delegate void NamedVariableChangedNotification<T>( string name, T newValue, T oldValue );

/// <summary>
/// Delegate for modification.
/// </summary>
public delegate T NamedVariableModifier<T>( string name, T value );

/// <summary>
/// Delegate for referencing named variable values
/// </summary>
public delegate T NamedVariableRefGet<T>();

/// <summary>
/// Delegate for reference setting named variable values
/// </summary>
public delegate void NamedVariableRefSet<T>( T value );
