/*
 * Declares the contracts the debugger backend uses to expose values for inspection. A value source
 * hands out children, values and raw values addressed by an ObjectPath, and can write them back.
 * Its generic form also exposes the evaluation context. Raw values form a small hierarchy: a
 * shared null check, then array, object, primitive and string variants. The generic versions carry
 * the backend's target object type.
 */
using System;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Backend
{
    public interface IDebuggerHierarchicalObject
    {
        IDebuggerHierarchicalObject ParentSource { get; }
        string Name { get;  }
    }

    public interface IObjectValueSource: IDebuggerBackendObject, IDebuggerHierarchicalObject
    {
        ObjectValue[] GetChildren (ObjectPath path, int index, int count, IEvaluationOptions options);
        ValuePresentation SetValue (ObjectPath path, string value, IEvaluationOptions options);
        ObjectValue GetValue(ObjectPath path, IEvaluationOptions options);
        
        IRawValue GetRawValue(ObjectPath path, IEvaluationOptions options);

        void SetRawValue(ObjectPath path, IRawValue value, IEvaluationOptions options);
    }

    /// <summary>
    /// TContext is covariant (out), so a source over a derived EvaluationContext can be used where
    /// a base context type is expected.
    /// </summary>
    public interface IObjectValueSource<out TContext> : IObjectValueSource where TContext : EvaluationContext
    {
        TContext Context { get; }
    }

    public interface IRawValue
    {
        bool IsNull { get; }
    }



    /// <summary>
    /// TValue is covariant, so a raw value over a derived target type converts to one over a base
    /// type.
    /// </summary>
    public interface IRawValue<out TValue> : IRawValue, IDebuggerBackendObject
    {
        TValue TargetObject { get; }
    }

    public interface IRawValueArray : IRawValue
    {
        /// <summary>
        /// Element access below takes an int[] index, which fits the multi-dimensional shape
        /// described here.
        /// </summary>
        int[] Dimensions { get; }

        IRawValue GetValue(int[] index);
        IRawValue[] GetValues(int[] index, int count);

        void SetValue(int[] index, IRawValue value);
    }

    public interface IRawValueArray<TValue>: IRawValueArray, IRawValue<TValue>
    {
        /// <summary>
        /// These are typed versions of the base array accessors, so callers holding the generic
        /// interface get IRawValue&lt;TValue&gt; back without casting.
        /// </summary>
        IRawValue<TValue> GetValue(int[] index);
        IRawValue<TValue>[] GetValues(int[] index, int count);

        void SetValue(int[] index, IRawValue<TValue> value);
    }

    public interface IRawValueObject : IRawValue
    {
        IRawValue CallMethod(string name, IRawValue[] parameters, IEvaluationOptions options);

        /// <summary>
        /// In this overload, values produced for the called method's out parameters come back in
        /// outArgs.
        /// </summary>
        IRawValue CallMethod(string name, IRawValue[] parameters, out IRawValue[] outArgs, IEvaluationOptions options);

        IRawValue GetMemberValue(string name, IEvaluationOptions options);

        void SetMemberValue(string name, IRawValue value, IEvaluationOptions options);
    }

    public interface IRawValueObject<TValue> : IRawValue<TValue>, IRawValueObject
    {
        /// <summary>
        /// The new modifier hides the untyped overloads, so calls made through this interface
        /// return the typed raw value.
        /// </summary>
        new IRawValue<TValue> CallMethod(string name, IRawValue<TValue>[] parameters, IEvaluationOptions options);

        new IRawValue<TValue> CallMethod(string name, IRawValue<TValue>[] parameters, out IRawValue<TValue>[] outArgs, IEvaluationOptions options);

        new IRawValue<TValue> GetMemberValue(string name, IEvaluationOptions options);

        void SetMemberValue(string name, IRawValue<TValue> value, IEvaluationOptions options);
    }

    public interface IRawValuePrimitive : IRawValue
    {
        /// <summary>
        /// The value is boxed as System.ValueType, so callers must cast or unbox to the concrete
        /// primitive type.
        /// </summary>
        ValueType Value { get; }
    }

    public interface IRawValueString : IRawValue
    {
        string Substring (int index, int length);
        string Value { get; }
        int Length { get; }
    }
}
