/*
 * Holds the interpreter's own in-memory values: primitives, enums, strings, objects with named
 * fields, arrays and boxed value types. Each class reports whether it is a reference value and
 * whether it holds its type's default, and offers MakeDefault and Copy; the boxed value throws
 * from both. An enum value wraps a primitive value and forwards to it. Object and array copies get
 * new storage but keep the same element and field value instances. A boxed value stores its own
 * copy of the value type it was built from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JetBrains.Collections;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution.FullInterpreter
{
    public class ArtificialPrimitiveObjectInterpreterValue : IArtificialPrimitiveInterpreterValue
    {
        /// <summary>
        /// Built from a type alone, the value has no Value and counts as default, so MakeDefault
        /// never calls GetType on a null Value.
        /// </summary>
        public ArtificialPrimitiveObjectInterpreterValue(ElementType type)
        {
            ElementType = type;
            IsDefault = true;
        }

        public ArtificialPrimitiveObjectInterpreterValue(object primitive)
        {
            Value = primitive;
            ElementType = Value.GetType().ToElementType();
            // Compares against a fresh instance of the runtime type: boxing the int 0 gives a
            // default value, while 5 does not.
            IsDefault = Value.Equals(Activator.CreateInstance(Value.GetType()));
        }

        public bool IsReferenceValue => false;
        public bool IsDefault { get; private set; }

        public void MakeDefault()
        {
            if (!IsDefault)
            {
                Value = Activator.CreateInstance(Value.GetType());
                IsDefault = true;
            }
        }

        public IArtificialInterpreterValue Copy()
        {
            // A value built from an element type alone has no Value and is copied from its type.
            return Value == null ? new ArtificialPrimitiveObjectInterpreterValue(ElementType) : new ArtificialPrimitiveObjectInterpreterValue(Value);
        }

        public object Value { get; private set; }
        public ElementType ElementType { get; }
    }

    public class ArtificialEnumInterpreterValue : IArtificialEnumInterpreterValue
    {
        /// <summary>
        /// Supplies the stored value, default state and reference kind; the enum type itself is
        /// kept only as metadata.
        /// </summary>
        private IArtificialPrimitiveInterpreterValue myUnderlyingValue;

        public bool IsReferenceValue => myUnderlyingValue.IsReferenceValue;
        public bool IsDefault => myUnderlyingValue.IsDefault;

        public object Value => myUnderlyingValue.Value;

        public ElementType UnderlyingElementType { get; }
        public IMetadataClassType EnumType { get; }

        public ArtificialEnumInterpreterValue(object value, IMetadataClassType enumType)
        {
            EnumType = enumType;
            myUnderlyingValue = new ArtificialPrimitiveObjectInterpreterValue(value);
            // The element type is taken from the boxed primitive, so an enum built over an int
            // reports the int's element type.
            UnderlyingElementType = myUnderlyingValue.ElementType;
        }

        public void MakeDefault()
        {
            myUnderlyingValue.MakeDefault();
        }

        public IArtificialInterpreterValue Copy()
        {
            // The copy is built again from the current underlying value, so it gets a separate
            // primitive wrapper.
            return new ArtificialEnumInterpreterValue(myUnderlyingValue.Value, EnumType);
        }
    }

    public class ArtificialStringObjectInterpreterValue: IArtificialStringInterpreterValue
    {
        public ArtificialStringObjectInterpreterValue(string stringValue)
        {
            Value = stringValue;
        }

        public bool IsReferenceValue => true;

        /// <summary>
        /// A string is default exactly when it is a null reference; an empty string is not.
        /// </summary>
        public bool IsDefault => Value == null;

        public void MakeDefault()
        {
            Value = null;
        }

        public IArtificialInterpreterValue Copy()
        {
            return new ArtificialStringObjectInterpreterValue(Value);
        }

        public string Value { get; private set; }
    }

    public class ArtificialObjectInterpreterValue: IArtificialObjectInterpreterValue
    {
        /// <summary>
        /// A single shared instance from the private constructor, with no metadata type and no
        /// field dictionary.
        /// </summary>
        public static IArtificialObjectInterpreterValue NullReference { get; } = new ArtificialObjectInterpreterValue();
        private readonly bool myInitialized;
        private readonly IDictionary<FieldSpecification, IInterpreterValue> myFields;
        public IMetadataClassType MetadataType { get; }

        // during interpretation variable of type List<T> can contain only List<T> instance
        // open generic types (List<>) are not allowed
        // but it is hack to check correct usage of metadatatype
        public static void NotOpenGenericType(IMetadataClassType metadataType)
        {
            // List<> has no arguments for its one type parameter and is rejected; List<int> has
            // one argument for one parameter and passes.
            if (metadataType.Arguments.Length < metadataType.Type.TypeParameters.Length)
            {
                throw new ArgumentException($"Open generic type({metadataType}) is not expected here");
            }
        }

        public ArtificialObjectInterpreterValue(IMetadataType metadataType, bool initialized)
        {
            // The cast throws InvalidCastException for metadata types that are not class types.
            NotOpenGenericType((IMetadataClassType) metadataType);
            MetadataType = (IMetadataClassType) metadataType;
            myInitialized = initialized;
            // Only initialized values get a field dictionary, so field reads and writes need an
            // initialized value.
            if (initialized) myFields = new Dictionary<FieldSpecification, IInterpreterValue>();
            if (IsReferenceValue)
            {
                // For a reference type, default means the null reference, which is a value never
                // initialized.
                IsDefault = !initialized;
                return;
            }

            IsDefault = initialized;
        }

        private ArtificialObjectInterpreterValue()
        {
            IsDefault = true;
        }

        // The shared null reference has no metadata type and is a reference value.
        public bool IsReferenceValue => MetadataType == null || !MetadataType.IsValueType();

        public bool IsDefault { get; private set; }

        public void MakeDefault()
        {
            // An uninitialized value has no dictionary, hence the null-conditional clear.
            myFields?.Clear();
            IsDefault = true;
        }

        public IArtificialInterpreterValue Copy()
        {
            // Passing the same initialized flag gives the copy its own empty dictionary; the
            // object initializer then overrides the IsDefault the constructor chose.
            var copy = new ArtificialObjectInterpreterValue(MetadataType, myInitialized) { IsDefault = IsDefault };
            // The copy stores the same field value instances as the original; the field values
            // themselves are not duplicated. An uninitialized value has no fields to copy.
            if (myFields != null)
            {
                foreach (var (fieldSpecification, interpreterValue) in myFields)
                {
                    copy.SetFieldValue(fieldSpecification, interpreterValue);
                }
            }

            return copy;
        }

        public IReadOnlyDictionary<FieldSpecification, IInterpreterValue> GetFields()
        {
            // The wrapper reads the live dictionary, so later SetFieldValue calls show through it.
            return new ReadOnlyDictionary<FieldSpecification, IInterpreterValue>(myFields);
        }

        public IInterpreterValue GetFieldValue(FieldSpecification fieldSpecification)
        {
            // Reading a field that was never set throws KeyNotFoundException from the indexer.
            return myFields[fieldSpecification];
        }

        public IInterpreterValue SetFieldValue(FieldSpecification fieldSpecification, IInterpreterValue interpreterValue)
        {
            // Hands back the previous value (null for a field never set), so a caller can restore it.
            myFields.TryGetValue(fieldSpecification, out var oldValue);
            myFields[fieldSpecification] = interpreterValue;
            return oldValue;
        }
    }


    public class ArtificialArrayInterpreterValue : IArtificialArrayInterpreterValue
    {
        public bool IsReferenceValue => true;

        public bool IsDefault { get; private set; }

        /// <summary>
        /// Dropping the storage returns the array to the null-reference state the -1 size also
        /// produces.
        /// </summary>
        public void MakeDefault()
        {
            ArrayValues = null;
            IsDefault = true;
        }

        public IArtificialInterpreterValue Copy()
        {
            // A null array copies as null; a filled one into new storage holding the same element
            // values.
            var copy = new ArtificialArrayInterpreterValue(ElementType, ArrayValues?.Length ?? -1);
            ArrayValues?.CopyTo(copy.ArrayValues, 0);
            return copy;
        }

        /// <summary>
        /// Stays null while the array is default; every element access reads this storage directly.
        /// </summary>
        private IInterpreterValue[] ArrayValues { get; set; }

        /// <summary>
        /// A size of -1 means a null array; any other size, 0 included, allocates storage and
        /// leaves IsDefault false.
        /// </summary>
        public ArtificialArrayInterpreterValue(IMetadataType elementType, int size = -1)
        {
            ElementType = elementType;
            if (size == -1)
            {
                IsDefault = true;
                return;
            }

            ArrayValues = new IInterpreterValue[size];
        }

        public IInterpreterValue GetElement(int index)
        {
            return ArrayValues[index];
        }

        public IInterpreterValue SetElement(int index, IInterpreterValue valueToSet)
        {
            // Unlike SetFieldValue on objects, this returns the value just stored, not the one it
            // replaced.
            return ArrayValues[index] = valueToSet;
        }

        public uint Length => (uint) ArrayValues.Length;
        public IMetadataType ElementType { get; }
        public IEnumerator<IInterpreterValue> GetEnumerator()
        {
            // Arrays implement the generic enumerable interface, so the cast yields a typed
            // enumerator over the stored elements.
            return ((IEnumerable<IInterpreterValue>) ArrayValues).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ArtificialBoxedInterpreterInterpreterValue: IArtificialBoxedInterpreterValue
    {
        public bool IsReferenceValue => true;
        /// <summary>
        /// A boxed value is a non-null reference, so it never counts as default.
        /// </summary>
        public bool IsDefault => false;

        public IArtificialInterpreterValue BoxedValue { get; }

        public ArtificialBoxedInterpreterInterpreterValue(IArtificialInterpreterValue boxedValue)
        {
            // Boxing applies to value types only; strings, arrays, reference-type objects and the
            // null reference are refused.
            if (boxedValue.IsReferenceValue)
            {
                throw new Exception($"Only value type can be boxed");
            }

            // The copy keeps the boxed contents apart from the original, so later MakeDefault on
            // the source leaves them unchanged.
            BoxedValue = boxedValue.Copy();
        }
        public void MakeDefault()
        {
            // A boxed value cannot be reset in place; callers must not ask for it.
            throw new NotSupportedException();
        }

        public IArtificialInterpreterValue Copy()
        {
            // Copying a boxed value is refused rather than producing a second box.
            throw new NotSupportedException();
        }
    }
}
