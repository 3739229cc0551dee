/*
 * Interprets CIL method bodies instruction by instruction for the debugger's expression evaluator,
 * and turns each value access, call and allocation into a request on IInterpreterContext.
 * ILCodeInterpreter picks one of three SingleMethodInterpreterBase subclasses, and each run is
 * Init followed by Execute. The subclasses differ only in where arguments, frame locals and
 * generic substitutions come from. Execute keeps an evaluation stack of IDebuggerStackValue
 * wrappers and dispatches each opcode through a single switch. The wrapper kinds let
 * address-taking opcodes remember which slot an address came from, so indirect stores and by-ref
 * call arguments can write back into that argument, local, field or synthetic variable. A pending
 * exception lives on a stack of ExceptionContext records while handler clauses run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using JetBrains.Diagnostics;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.IL;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Reader.Impl;
using JetBrains.Metadata.Utils;
using JetBrains.Util;
using Microsoft.CodeAnalysis.ExpressionEvaluator;
using Mono.Debugging.Client;
using Mono.Debugging.Evaluation.NewGen.Utils;
using Mono.Debugging.Utils;
using OpCodes = JetBrains.Metadata.IL.Opcodes;

namespace Mono.Debugging.Evaluation.NewGen.VirtualExecution
{
    /// <summary>
    /// Entry point holding the shared context and arithmetic engine. Each Execute* call builds a
    /// fresh single-method interpreter, so stack, locals and exception state never carry over
    /// between runs.
    /// </summary>
    public class ILCodeInterpreter<TValue> : IILCodeInterpreter<TValue>
        where TValue : class
    {
        /// <summary>
        /// Context through which every nested interpreter reads and writes debuggee state; the
        /// inner classes copy this reference in their base constructor.
        /// </summary>
        private readonly IInterpreterContext<TValue> myInterpreterContext;
        /// <summary>
        /// Arithmetic engine taken from the context once at construction and reused for every
        /// unary, binary, conversion and compare opcode.
        /// </summary>
        private readonly IClrArithmetic myArithmetic;

        public ILCodeInterpreter(IInterpreterContext<TValue> interpreterContext)
        {
            myInterpreterContext = interpreterContext;
            myArithmetic = interpreterContext.ClrArithmetic;
        }

        /// <summary>
        /// Runs generated code inside the context of a real frame: arguments and the first locals
        /// map onto that frame through contextMethod. The result is also recorded with the declared
        /// return type of metadataMethod before it is handed back. An exception left unhandled by
        /// the interpreted code also arrives here as the result, because Execute returns it instead
        /// of throwing.
        /// </summary>
        public TValue ExecuteMethod(IMetadataMethod metadataMethod, IMethodBody methodBody, IMetadataMethod contextMethod)
        {
            var interpreter = new InterpreterInMethodContext(metadataMethod, methodBody, contextMethod, this);
            // Init must precede Execute; it sizes the stack and local tables and builds the
            // generic substitution that every later opcode uses.
            interpreter.Init();
            var result = interpreter.Execute();
            myInterpreterContext.SaveOrUpdateEvaluationResult(metadataMethod.ReturnValue.Type, result);
            return result;
        }

        /// <summary>
        /// Runs code that sees only a 'this' value. Generic substitution comes from the runtime
        /// type of thisValue, and no argument other than index 0 and no frame local is reachable.
        /// Unlike ExecuteMethod, the result is not recorded in the context.
        /// </summary>
        public TValue ExecuteMethodInTypeContext(IMetadataMethod metadataMethod, IMethodBody methodBody, TValue thisValue)
        {
            var interpreter = new InterpreterInTypeContext(metadataMethod, methodBody, this, thisValue);
            interpreter.Init();
            return interpreter.Execute();
        }

        /// <summary>
        /// Runs an ordinary method body with explicitly supplied generic arguments and argument
        /// values, independent of any debugger frame. It passes isTopLevelInterpretation as false,
        /// so return values from the body and from its calls are pushed without
        /// NormalizeReturnValue.
        /// </summary>
        public TValue ExecuteInNormalContext(
            [NotNull] IMetadataMethod metadataMethod,
            [NotNull] IMethodBody methodBody,
            [NotNull] IMetadataType[] typeGenericArguments,
            [NotNull] IMetadataType[] methodGenericArguments,
            [NotNull] TValue[] arguments)
        {
            // Rejects any method that has an out parameter or a by-reference parameter type before
            // interpretation starts, because the arguments array holds plain values with no slot
            // to write results back to.
            if (methodBody.Method.Parameters.Any(parameter => parameter.IsOut || parameter.Type is IMetadataReferenceType))
            {
                throw InterpreterErrors.NotImplemented("Methods with out parameters are not supported yet");
            }

            var interpreter = new InterpreterInNormalContext(metadataMethod, methodBody, this, typeGenericArguments, methodGenericArguments, arguments, false);
            interpreter.Init();
            return interpreter.Execute();
        }

        /// <summary>
        /// Interpreter for ExecuteInNormalContext. Arguments live in a plain array and no debugger
        /// frame exists, so every local index falls into the extra-locals table and physical local
        /// access is an internal error.
        /// </summary>
        private class InterpreterInNormalContext : SingleMethodInterpreterBase
        {
            private readonly IMetadataType[] myTypeGenericArguments;
            private readonly IMetadataType[] myMethodGenericArguments;
            private readonly TValue[] myArguments;

            public InterpreterInNormalContext(
                IMetadataMethod metadataMethod,
                IMethodBody methodBody,
                ILCodeInterpreter<TValue> ilCodeInterpreter,
                IMetadataType[] typeGenericArguments,
                IMetadataType[] methodGenericArguments,
                TValue[] arguments,
                bool isTopLevelInterpretation = true)
                : base(metadataMethod, methodBody, ilCodeInterpreter, isTopLevelInterpretation)
            {
                myTypeGenericArguments = typeGenericArguments;
                myMethodGenericArguments = methodGenericArguments;
                myArguments = arguments;
            }

            /// <summary>
            /// Maps the declaring type's and the method's type parameters to the explicitly given
            /// generic arguments.
            /// </summary>
            protected override Dictionary<IMetadataTypeParameter, IMetadataType> InitSubstitution()
            {
                return MethodResolutionUtil.GetSubstitutionsByMethod(myMetadataMethod, myTypeGenericArguments, myMethodGenericArguments);
            }

            /// <summary>
            /// Zero frame locals means Init sizes extraLocals to the whole local list of the body,
            /// so LoadLocal never reaches GetPhysicalLocalVar in this mode.
            /// </summary>
            protected override int GetContextFrameAccessibleLocalsCount()
            {
                return 0;
            }

            /// <summary>
            /// Wraps a snapshot of the array element; Starg writes back into the same array via
            /// SetIndexedArgument, so later loads see the new value.
            /// </summary>
            protected override IDebuggerStackValue GetIndexedArg(int index)
            {
                return new SimpleValue(myArguments[index]);
            }

            protected override void SetIndexedArgument(int index, TValue value)
            {
                myArguments[index] = value;
            }

            protected override IDebuggerStackValue GetPhysicalLocalVar(int index)
            {
                throw InterpreterErrors.InternalError("Accessing to frame local is not supported in this mode");
            }

            protected override void SetPhysicalLocalVar(int index, IDebuggerStackValue value)
            {
                throw InterpreterErrors.InternalError("Accessing to frame local is not supported in this mode");
            }
        }

        /// <summary>
        /// Shared base for the two frame-bound modes: the substitution is built from the generic
        /// arguments of the debugger's current frame instead of caller-supplied arrays.
        /// </summary>
        private abstract class InterpreterInSyntheticContext : SingleMethodInterpreterBase
        {
            protected abstract Dictionary<IMetadataTypeParameter, IMetadataType> InitSubstitution(
                IMetadataType[] frameTypeArguments, IMetadataType[] frameMethodArguments, IMetadataMethod generatedMethod);

            protected InterpreterInSyntheticContext(
                IMetadataMethod metadataMethod,
                IMethodBody methodBody,
                ILCodeInterpreter<TValue> ilCodeInterpreter)
                : base(metadataMethod, methodBody, ilCodeInterpreter)
            {
            }

            /// <summary>
            /// Queries the frame's type and method generic arguments and hands them, with the
            /// generated method, to the subclass so each mode can decide how to map them.
            /// </summary>
            protected override Dictionary<IMetadataTypeParameter, IMetadataType> InitSubstitution()
            {
                var frameTypeArguments = myInterpreterContext.GetFrameGenericTypeArguments();
                var frameMethodArguments = myInterpreterContext.GetFrameGenericMethodArguments();
                return InitSubstitution(frameTypeArguments, frameMethodArguments, myMetadataMethod);
            }
        }

        /// <summary>
        /// Interpreter for ExecuteMethod. Argument indices and the first GetLocalsCount local
        /// indices refer to the live debugger frame through ArgValue and LocalVarValue, and higher
        /// local indices fall into extra locals.
        /// </summary>
        private class InterpreterInMethodContext : InterpreterInSyntheticContext
        {
            /// <summary>
            /// Method of the real frame, used only to decide which argument slots are managed
            /// references; the interpreted body itself is myMetadataMethod.
            /// </summary>
            private readonly IMetadataMethod myContextMethod;

            public InterpreterInMethodContext(
                IMetadataMethod metadataMethod,
                IMethodBody methodBody,
                IMetadataMethod contextMethod,
                ILCodeInterpreter<TValue> ilCodeInterpreter)
                : base(metadataMethod, methodBody, ilCodeInterpreter)
            {
                myContextMethod = contextMethod;
            }

            protected override Dictionary<IMetadataTypeParameter, IMetadataType> InitSubstitution(
                IMetadataType[] frameTypeArguments, IMetadataType[] frameMethodArguments, IMetadataMethod generatedMethod)
            {
                return MethodResolutionUtil.GetSubstitutionsByMethod(generatedMethod, frameTypeArguments, frameMethodArguments);
            }

            /// <summary>
            /// Exposes exactly as many physical locals as the frame has. For example, with 3 frame
            /// locals and a body declaring 5, indices 0 to 2 go to the frame and 3 and 4 become
            /// extra locals.
            /// </summary>
            protected override int GetContextFrameAccessibleLocalsCount()
            {
                return myInterpreterContext.GetLocalsCount();
            }

            /// <summary>
            /// Decides whether an argument slot of the frame method holds a managed pointer. For
            /// static methods the IL index equals the parameter index. For instance methods index 0
            /// is 'this', which is a pointer when the declaring type is a value type, and index n
            /// maps to Parameters[n - 1]. For example, with two parameters, index 2 reads
            /// Parameters[1], and index 3 fails the bound check.
            /// </summary>
            private static bool IsArgumentRefOrOut(IMetadataMethod metadataMethod, int argIndex)
            {
                if (metadataMethod.IsStatic)
                {
                    if (argIndex >= metadataMethod.Parameters.Length)
                    {
                        throw InterpreterErrors.InternalError($"An attempt to access a non-existent argument {argIndex} of the method {metadataMethod}");
                    }

                    return metadataMethod.Parameters[argIndex].Type is IMetadataReferenceType;
                }

                if (argIndex == 0)
                {
                    return metadataMethod.DeclaringType.IsValueType();
                }

                if (argIndex > metadataMethod.Parameters.Length)
                {
                    throw InterpreterErrors.InternalError($"An attempt to access a non-existent argument {argIndex} of the method {metadataMethod}");
                }

                return metadataMethod.Parameters[argIndex - 1].Type is IMetadataReferenceType;
            }

            /// <summary>
            /// Reads the local's declared type from the interpreted body's local list after
            /// checking that the index lies among the frame-backed locals.
            /// </summary>
            private bool IsLocalVarByRef(int index)
            {
                CheckLocalVariableIndex(index);
                return myMethodBody.LocalVariables[index].Type is IMetadataReferenceType;
            }

            /// <summary>
            /// Only frame-backed indices are valid here; LoadLocal and StoreLocal already route
            /// larger indices to extra locals, so reaching this error means an inconsistent index.
            /// </summary>
            private void CheckLocalVariableIndex(int index)
            {
                if (index >= OriginFrameLocalsCount)
                {
                    throw InterpreterErrors.InternalError($"An attempt to access a non-existent local variable {index}");
                }
            }

            /// <summary>
            /// Returns a live view of the frame argument, flagged by-ref where needed so by-ref
            /// handling and write-back after calls treat it as a managed pointer.
            /// </summary>
            protected override IDebuggerStackValue GetIndexedArg(int index)
            {
                return new ArgValue(index, IsArgumentRefOrOut(myContextMethod, index), myInterpreterContext);
            }

            protected override void SetIndexedArgument(int index, TValue value)
            {
                myInterpreterContext.SetArgument(index, value);
            }

            protected override IDebuggerStackValue GetPhysicalLocalVar(int index)
            {
                return new LocalVarValue(index, IsLocalVarByRef(index), myInterpreterContext);
            }

            /// <summary>
            /// A by-ref frame local that receives an address (from ldloca, ldarga, ldflda and so
            /// on) is retargeted to the addressed value rather than overwritten; every other store
            /// replaces the local's value through the context.
            /// </summary>
            protected override void SetPhysicalLocalVar(int index, IDebuggerStackValue value)
            {
                if (IsLocalVarByRef(index) && value is TargetAddressValue address)
                {
                    myInterpreterContext.SetByRefLocalPointerToValue(index, UnwrapOriginValue(address).Value);
                    return;
                }

                myInterpreterContext.SetLocal(index, value.Value);
            }
        }

        /// <summary>
        /// Interpreter for ExecuteMethodInTypeContext, where only the 'this' value exists; every
        /// argument write and every local access other than extra locals throws.
        /// </summary>
        private class InterpreterInTypeContext : InterpreterInSyntheticContext
        {
            private readonly TValue myThisValue;

            public InterpreterInTypeContext(
                IMetadataMethod metadataMethod,
                IMethodBody methodBody,
                ILCodeInterpreter<TValue> ilCodeInterpreter,
                TValue thisValue)
                : base(metadataMethod, methodBody, ilCodeInterpreter)
            {
                myThisValue = thisValue;
            }

            /// <summary>
            /// Binds the generated method's declaring-type type parameters, position by position,
            /// to the generic arguments of the runtime type of 'this'. For example, a runtime type
            /// with arguments [int, string] maps type parameter 0 to int and 1 to string. A
            /// non-generic runtime type gives an empty map.
            /// </summary>
            protected override Dictionary<IMetadataTypeParameter, IMetadataType> InitSubstitution(
                IMetadataType[] frameTypeArguments, IMetadataType[] frameMethodArguments, IMetadataMethod generatedMethod)
            {
                var result = new Dictionary<IMetadataTypeParameter, IMetadataType>();
                var valueArgumentTypes = myInterpreterContext.GetValueMetadataType(myThisValue).GetGenericArgumentsForType();
                if (valueArgumentTypes == null)
                {
                    return result;
                }

                var typeParameters = generatedMethod.DeclaringType.TypeParameters;
                for (var i = 0; i < valueArgumentTypes.Length; i++)
                {
                    var typeParameter = typeParameters[i];
                    result[typeParameter] = valueArgumentTypes[i];
                }

                return result;
            }

            /// <summary>
            /// No frame locals exist here, so every local of the body is an extra local.
            /// </summary>
            protected override int GetContextFrameAccessibleLocalsCount()
            {
                return 0;
            }

            /// <summary>
            /// Argument 0 is the captured 'this', wrapped as a plain value; any other index is an
            /// internal error.
            /// </summary>
            protected override IDebuggerStackValue GetIndexedArg(int index)
            {
                if (index == 0)
                {
                    return new SimpleValue(myThisValue);
                }

                throw InterpreterErrors.InternalError("Only 'this' argument is available in type context evaluation");
            }

            protected override void SetIndexedArgument(int index, TValue value)
            {
                throw InterpreterErrors.InternalError("Arguments cannot be written inside type context evaluation");
            }

            protected override IDebuggerStackValue GetPhysicalLocalVar(int index)
            {
                throw InterpreterErrors.InternalError("Local variables cannot be read inside type context evaluation");
            }

            protected override void SetPhysicalLocalVar(int index, IDebuggerStackValue value)
            {
                throw InterpreterErrors.InternalError("Local variables cannot be written inside type context evaluation");
            }
        }

        /// <summary>
        /// Core interpreter for one method body. It holds the operand stack, instruction pointer,
        /// extra locals, pending constrained. prefix and exception contexts; subclasses supply only
        /// argument, frame local and substitution access.
        /// </summary>
        private abstract class SingleMethodInterpreterBase
        {
            protected readonly IMetadataMethod myMetadataMethod;
            protected readonly IMethodBody myMethodBody;
            private readonly bool myIsTopLevelInterpretation;
            protected readonly IInterpreterContext<TValue> myInterpreterContext;
            /// <summary>
            /// One entry per active exception: pushed on throw, reused for throws within the
            /// current handler, and popped when a leave exits a catch handler.
            /// </summary>
            private readonly Stack<ExceptionContext> myExceptionContexts = new Stack<ExceptionContext>();
            private readonly IClrArithmetic myClrArithmetic;
            /// <summary>
            /// Type from the last constrained. prefix; CallMethod reads it for the following call
            /// and resets it to null on each path that completes a call.
            /// </summary>
            private IMetadataType constrainedTo;
            /// <summary>
            /// Type-parameter map applied to every type, field and method operand; built once in
            /// Init by the subclass.
            /// </summary>
            private Dictionary<IMetadataTypeParameter, IMetadataType> mySubstitution;

            public SingleMethodInterpreterBase(IMetadataMethod metadataMethod,
                IMethodBody methodBody,
                ILCodeInterpreter<TValue> ilCodeInterpreter,
                bool isTopLevelInterpretation = true)
            {
                myMetadataMethod = metadataMethod;
                myMethodBody = methodBody;
                myIsTopLevelInterpretation = isTopLevelInterpretation;
                myInterpreterContext = ilCodeInterpreter.myInterpreterContext;
                myClrArithmetic = ilCodeInterpreter.myArithmetic;
            }

            /// <summary>
            /// Operand stack sized to the body's MaxStack; sp is the count of live entries and the
            /// index of the next free slot.
            /// </summary>
            private IDebuggerStackValue[] myDebuggerStack;
            private int sp;
            /// <summary>
            /// Index into the instructions array, not a byte offset; branch targets and handler
            /// offsets are converted with InstructionEx before being stored here.
            /// </summary>
            private int ip;
            private Instruction[] instructions;
            private int originFrameLocalsCount;
            private int generatedLocalsCount;
            /// <summary>
            /// Slots for locals beyond the frame-backed ones, created lazily on first load or
            /// store; element i holds local originFrameLocalsCount + i.
            /// </summary>
            private ExtraLocalValue[] extraLocals;

            protected int OriginFrameLocalsCount => originFrameLocalsCount;

            /// <summary>
            /// Must run before Execute. GetContextFrameAccessibleLocalsCount is called before
            /// extraLocals is sized, since the extra count is the body's local count minus the
            /// frame count; for example 5 body locals and 3 frame locals give 2 extra slots.
            /// </summary>
            public void Init()
            {
                myDebuggerStack = new IDebuggerStackValue[myMethodBody.MaxStack];
                sp = 0;
                ip = 0;
                originFrameLocalsCount = GetContextFrameAccessibleLocalsCount();
                generatedLocalsCount = myMethodBody.LocalVariables.Length;
                instructions = myMethodBody.Instructions;
                extraLocals = new ExtraLocalValue[generatedLocalsCount - originFrameLocalsCount];
                mySubstitution = InitSubstitution();
            }

            protected abstract int GetContextFrameAccessibleLocalsCount();

            protected abstract Dictionary<IMetadataTypeParameter, IMetadataType> InitSubstitution();

            protected abstract IDebuggerStackValue GetIndexedArg(int index);

            protected abstract void SetIndexedArgument(int index, TValue value);

            protected abstract IDebuggerStackValue GetPhysicalLocalVar(int index);

            protected abstract void SetPhysicalLocalVar(int index, IDebuggerStackValue value);

            /// <summary>
            /// Runs until a ret, an unhandled exception, or the end of the instruction array, where
            /// it returns default. ip is advanced before dispatch, so branch cases simply overwrite
            /// it and every other case falls through to the next instruction.
            /// </summary>
            public TValue Execute()
            {
                while (ip < instructions.Length)
                {
                    // Checked before every instruction, so loops in interpreted code stay
                    // cancellable.
                    myInterpreterContext.ThrowIfCancelled();
                    var instruction = instructions[ip++];
                    switch (instruction.Code.Value)
                    {
                        case OpcodeValue.Ldarg_0:
                        case OpcodeValue.Ldarg_1:
                        case OpcodeValue.Ldarg_2:
                        case OpcodeValue.Ldarg_3:
                        case OpcodeValue.Ldarg_S:
                        case OpcodeValue.Ldarg:
                        {
                            var index = instruction.GetVariableIndexOperand();

                            // The subclass decides the wrapper kind; frame arguments are pushed as
                            // live ArgValue views that read the argument only when Value is taken.
                            PushValue(GetIndexedArg(index));
                            break;
                        }
                        case OpcodeValue.Ldloc_0:
                        case OpcodeValue.Ldloc_1:
                        case OpcodeValue.Ldloc_2:
                        case OpcodeValue.Ldloc_3:
                        case OpcodeValue.Ldloc_S:
                        case OpcodeValue.Ldloc:
                        {
                            var variableIndex = instruction.GetVariableIndexOperand();
                            // The pushed item is the slot object itself (frame view or
                            // ExtraLocalValue), so its value is read when a consumer takes Value.
                            var localVariableValue = LoadLocal(variableIndex);

                            PushValue(localVariableValue);
                            break;
                        }
                        case OpcodeValue.Stloc_0:
                        case OpcodeValue.Stloc_1:
                        case OpcodeValue.Stloc_2:
                        case OpcodeValue.Stloc_3:
                        case OpcodeValue.Stloc:
                        case OpcodeValue.Stloc_S:
                        {
                            var variableIndex = instruction.GetVariableIndexOperand();
                            // The whole wrapper is passed on so frame-local stores can detect an
                            // address being stored into a by-ref local.
                            var value = PopStackValue();

                            StoreLocal(value, variableIndex);
                            break;
                        }
                        case OpcodeValue.Ldarga_S:
                        case OpcodeValue.Ldarga:
                        {
                            var index = instruction.GetVariableIndexOperand();
                            var value = GetIndexedArg(index);
                            // Wraps the argument slot in a TargetAddressValue so ldind, stind and
                            // by-ref call handling can reach the original slot rather than a
                            // numeric address.
                            PushValueAddress(value);
                            break;
                        }
                        case OpcodeValue.Starg:
                        case OpcodeValue.Starg_S:
                        {
                            var variableIndex = instruction.GetVariableIndexOperand();
                            var value = PopValue();

                            SetIndexedArgument(variableIndex, value);
                            break;
                        }
                        case OpcodeValue.Ldloca_S:
                        case OpcodeValue.Ldloca:
                        {
                            var variableIndex = instruction.GetVariableIndexOperand();
                            // Taking an address goes through LoadLocal, so an extra local gets its
                            // slot created here even before any store, letting initobj or a by-ref
                            // call fill it later.
                            var value = LoadLocal(variableIndex);

                            PushValueAddress(value);
                            break;
                        }
                        case OpcodeValue.Ldnull:
                        {
                            PushValue(myInterpreterContext.CreateNullReference());
                            break;
                        }
                        case OpcodeValue.Ldc_I4_M1:
                        case OpcodeValue.Ldc_I4_0:
                        case OpcodeValue.Ldc_I4_1:
                        case OpcodeValue.Ldc_I4_2:
                        case OpcodeValue.Ldc_I4_3:
                        case OpcodeValue.Ldc_I4_4:
                        case OpcodeValue.Ldc_I4_5:
                        case OpcodeValue.Ldc_I4_6:
                        case OpcodeValue.Ldc_I4_7:
                        case OpcodeValue.Ldc_I4_8:
                        case OpcodeValue.Ldc_I4_S:
                        case OpcodeValue.Ldc_I4:
                        {
                            // All short ldc.i4 forms decode to their Int32 operand here, e.g.
                            // ldc.i4.m1 gives -1 and ldc.i4.8 gives 8.
                            var value = instruction.GetInt32Operand();

                            PushValue(myInterpreterContext.CreatePrimitiveValue(value));
                            break;
                        }
                        case OpcodeValue.Ldc_I8:
                        {
                            var value = instruction.GetInt64Operand();

                            PushValue(myInterpreterContext.CreatePrimitiveValue(value));
                            break;
                        }
                        case OpcodeValue.Ldc_R4:
                        {
                            var value = instruction.GetSingleOperand();

                            PushValue(myInterpreterContext.CreatePrimitiveValue(value));
                            break;
                        }
                        case OpcodeValue.Ldc_R8:
                        {
                            var value = instruction.GetDoubleOperand();

                            PushValue(myInterpreterContext.CreatePrimitiveValue(value));
                            break;
                        }
                        case OpcodeValue.Dup:
                        {
                            // Duplicates the wrapper reference, not the underlying value; both
                            // stack entries point to the same object.
                            DupValue();
                            break;
                        }
                        case OpcodeValue.Pop:
                        {
                            PopValue();
                            break;
                        }
                        case OpcodeValue.Jmp:
                            throw InterpreterErrors.NotImplemented(instruction);
                        case OpcodeValue.Callvirt:
                        {
                            var methodOperand = instruction.GetMethodInstantiationOperand();

                            CallVirtualMethod(methodOperand);
                            break;
                        }
                        case OpcodeValue.Call:
                        {
                            var methodInstruction = instruction.GetMethodInstantiationOperand();
                            var methodSpec = methodInstruction.MethodSpecification;
                            // A ldtoken result on top means the call consumes a runtime handle,
                            // which can only be resolved here since LdtokenOperandValue has no
                            // real value; InitializeArray is tried first, then
                            // handle-to-reflection calls.
                            if (TopStackValue() is LdtokenOperandValue)
                            {
                                //special case for InitializeArray call
                                if (!TryArrayInitializeCall(methodInstruction))
                                {
                                    var methodInfoHandleValue = (LdtokenOperandValue) PopStackValue();
                                    CallLdToken(methodInstruction, methodInfoHandleValue);
                                }
                            }
                            else if (methodSpec.Method.IsConstructor())
                            {
                                var ownerType = NewObject(methodSpec);
                                var parameterValue = UnwrapOriginValue(PopStackValue()).Value;

                                myInterpreterContext.CopyTo(ownerType, parameterValue);
                            }
                            else
                            {
                                CallMethod(methodInstruction);
                            }

                            break;
                        }
                        case OpcodeValue.Calli:
                            throw InterpreterErrors.NotImplemented(instruction);
                        case OpcodeValue.Ret:
                        {
                            return ReturnValue();
                        }
                        case OpcodeValue.Br:
                        case OpcodeValue.Br_S:
                        {
                            // Unconditional branch: ip becomes the index of the target
                            // instruction.
                            ip = instruction.GetBranchTargetInstructionIndex(instructions);
                            break;
                        }
                        case OpcodeValue.Brfalse:
                        case OpcodeValue.Brfalse_S:
                        {
                            // Pops one value; null references and zero primitives count as false.
                            Branch1(instruction, value => myInterpreterContext.IsZeroOrNull(value));
                            break;
                        }
                        case OpcodeValue.Brtrue:
                        case OpcodeValue.Brtrue_S:
                        {
                            Branch1(instruction, value => !myInterpreterContext.IsZeroOrNull(value));
                            break;
                        }
                        case OpcodeValue.Beq:
                        case OpcodeValue.Beq_S:
                        case OpcodeValue.Bne_Un:
                        case OpcodeValue.Bne_Un_S:
                        {
                            // Equality branches accept two references, which are compared by
                            // address in Pop2PrimitivesForOp; the ordering branches below pass
                            // false for that flag.
                            Branch2(instruction, true);
                            break;
                        }
                        case OpcodeValue.Bge:
                        case OpcodeValue.Bge_S:
                        case OpcodeValue.Bgt:
                        case OpcodeValue.Bgt_S:
                        case OpcodeValue.Bge_Un:
                        case OpcodeValue.Bge_Un_S:
                        case OpcodeValue.Bgt_Un:
                        case OpcodeValue.Bgt_Un_S:
                        case OpcodeValue.Ble_Un:
                        case OpcodeValue.Ble_Un_S:
                        case OpcodeValue.Blt_Un:
                        case OpcodeValue.Blt_Un_S:
                        case OpcodeValue.Ble:
                        case OpcodeValue.Ble_S:
                        case OpcodeValue.Blt:
                        case OpcodeValue.Blt_S:
                        {
                            Branch2(instruction, false);
                            break;
                        }
                        case OpcodeValue.Ceq:
                        {
                            Compare2AndPushResult(instruction.Code, true);
                            break;
                        }
                        case OpcodeValue.Cgt:
                        case OpcodeValue.Cgt_Un:
                        case OpcodeValue.Clt:
                        case OpcodeValue.Clt_Un:
                        {
                            Compare2AndPushResult(instruction.Code, false);
                            break;
                        }
                        case OpcodeValue.Switch:
                        {
                            // The selector is read as Int32; an index outside the jump table
                            // leaves ip at the next instruction, so control falls through. For
                            // example, a three-entry table with index 3 continues after the
                            // switch.
                            var index = (int) myInterpreterContext.AsPrimitive(PopValue(), ElementType.I4);
                            var values = instruction.GetSwitchTargetInstructionsOffsets();
                            if (index >= 0 && index < values.Length)
                            {
                                ip = InstructionEx.GetInstructionIndexByOffset(instructions, values[index]);
                            }

                            break;
                        }
                        case OpcodeValue.Ldind_I1:
                        case OpcodeValue.Ldind_U1:
                        case OpcodeValue.Ldind_I2:
                        case OpcodeValue.Ldind_U2:
                        case OpcodeValue.Ldind_I4:
                        case OpcodeValue.Ldind_U4:
                        case OpcodeValue.Ldind_I8:
                        case OpcodeValue.Ldind_I:
                        case OpcodeValue.Ldind_R4:
                        case OpcodeValue.Ldind_R8:
                        {
                            // Maps the opcode to its element type, e.g. ldind.u2 to an unsigned
                            // 16-bit read; native int is resolved by LdInd for the target bitness.
                            var elementType = instruction.Code.Value.ToConversionElementType();
                            LdInd(elementType);
                            break;
                        }
                        case OpcodeValue.Stind_I1:
                        case OpcodeValue.Stind_I2:
                        case OpcodeValue.Stind_I4:
                        case OpcodeValue.Stind_I8:
                        case OpcodeValue.Stind_R4:
                        case OpcodeValue.Stind_R8:
                        case OpcodeValue.Stind_I:
                        {
                            var elementType = instruction.Code.Value.ToConversionElementType();
                            StInd(elementType);
                            break;
                        }
                        case OpcodeValue.Ldind_Ref:
                        {
                            LdIndRef();
                            break;
                        }
                        case OpcodeValue.Stind_Ref:
                        {
                            StIndRef();
                            break;
                        }
                        case OpcodeValue.Neg:
                        case OpcodeValue.Not:
                        {
                            var value = PopValue();
                            // The reference flag from AsPrimitive is discarded, so neg and not
                            // operate on whatever primitive the context extracts.
                            var primitive = myInterpreterContext.AsPrimitive(value, out _);
                            try
                            {
                                // Overflow or other arithmetic faults from the engine are rethrown
                                // through InterpreterErrors.ExpectedException, the same path used
                                // below for null dereferences.
                                var result = myClrArithmetic.EvaluateUnary(instruction.Code, primitive, true);
                                var resultValue = myInterpreterContext.CreatePrimitiveValue(result);

                                PushValue(resultValue);
                            }
                            catch (ArithmeticException exception)
                            {
                                throw InterpreterErrors.ExpectedException(exception);
                            }

                            break;
                        }
                        case OpcodeValue.Div_Un:
                        case OpcodeValue.Rem_Un:
                        case OpcodeValue.Shr_Un:
                        case OpcodeValue.Add_Ovf_Un:
                        case OpcodeValue.Sub_Ovf_Un:
                        case OpcodeValue.Mul_Ovf_Un:
                        {
                            // Unsigned and unsigned-overflow forms pass signed = false; the
                            // remaining arithmetic and bitwise opcodes pass true.
                            EvaluateBinary(instruction, false);
                            break;
                        }
                        case OpcodeValue.Add:
                        case OpcodeValue.Add_Ovf:
                        case OpcodeValue.Sub:
                        case OpcodeValue.Sub_Ovf:
                        case OpcodeValue.Mul:
                        case OpcodeValue.Mul_Ovf:
                        case OpcodeValue.Div:
                        case OpcodeValue.Rem:
                        {
                            EvaluateBinary(instruction, true);
                            break;
                        }
                        case OpcodeValue.And:
                        case OpcodeValue.Or:
                        case OpcodeValue.Xor:
                        case OpcodeValue.Shl:
                        case OpcodeValue.Shr:
                        {
                            EvaluateBinary(instruction, true);
                            break;
                        }
                        case OpcodeValue.Ldobj:
                        {
                            var requiredMetadataType = instruction.GetMetadataTypeOperand();

                            // ldobj shares the LdInd path, so an address of a tracked slot yields
                            // that slot's value and a numeric address is copied from memory as the
                            // given type.
                            LdIndValueType(requiredMetadataType);
                            break;
                        }
                        case OpcodeValue.Ldstr:
                        {
                            var str = instruction.GetStringOperand();
                            var value = myInterpreterContext.CreateStringValue(str);

                            PushValue(value);
                            break;
                        }
                        case OpcodeValue.Newobj:
                        {
                            var methodSpecification = instruction.GetMethodSpecificationOperand();
                            // Constructor arguments are popped inside NewObject; the created
                            // object is pushed as a plain value.
                            var value = NewObject(methodSpecification);

                            PushValue(value);
                            break;
                        }
                        case OpcodeValue.Castclass:
                        case OpcodeValue.Isinst:
                        {
                            var asType = instruction.GetMetadataTypeOperand();

                            // castclass throws on mismatch while isinst yields a typed null; both
                            // map the operand through the substitution first.
                            MakeCast(asType, mySubstitution, instruction.Code.Value == OpcodeValue.Castclass);
                            break;
                        }
                        case OpcodeValue.Throw:
                        {
                            var exception = PopValue();
                            // Throw empties the stack and either jumps to a matching handler or
                            // ends Execute, returning the exception object as the result.
                            if (!ProcessThrow(instruction, exception, out var unhandledException))
                            {
                                return unhandledException;
                            }

                            break;
                        }
                        case OpcodeValue.Rethrow:
                        {
                            // Rethrows the exception of the innermost context; NotNull asserts one
                            // exists, which holds only inside a handler.
                            var exception = myExceptionContexts.Peek().Exception.NotNull();
                            if (!ProcessThrow(instruction, exception, out var unhandledException))
                            {
                                return unhandledException;
                            }

                            break;
                        }
                        case OpcodeValue.Ldfld:
                        {
                            var fieldSpecification = instruction.GetFieldSpecificationOperand();
                            // The owner may arrive as an address (ldflda, ldloca), so the wrapper
                            // is unwrapped to the original slot before reading its value.
                            var owner = UnwrapOriginValue(PopStackValue()).Value;

                            ThrowIfNullReference(owner);

                            // Pushed as a lazy FieldValue so a later stind or by-ref call can
                            // write the field back; the field is read when Value is taken.
                            var fieldValue = new FieldValue(myInterpreterContext, fieldSpecification, mySubstitution, owner);
                            PushValue(fieldValue);
                            break;
                        }
                        case OpcodeValue.Ldflda:
                        {
                            var fieldSpecification = instruction.GetFieldSpecificationOperand();
                            var owner = UnwrapOriginValue(PopStackValue()).Value;

                            ThrowIfNullReference(owner);

                            var fieldValue = new FieldValue(myInterpreterContext, fieldSpecification, mySubstitution, owner);
                            // Address of a field keeps owner and field, so nested ldflda chains
                            // and stind can reach the same storage.
                            PushValueAddress(fieldValue);
                            break;
                        }
                        case OpcodeValue.Stfld:
                        {
                            var fieldSpecification = instruction.GetFieldSpecificationOperand();
                            // Pop2 yields the top item first: the value to store, then the owner
                            // below it.
                            var (value, owner) = Pop2();

                            // The context may refuse the write; the check receives the owner being
                            // mutated.
                            AssertStateChangeAllowed(owner);
                            myInterpreterContext.SetFieldValue(fieldSpecification, mySubstitution, owner, value);
                            break;
                        }
                        case OpcodeValue.Ldsfld:
                        {
                            var fieldSpecification = instruction.GetFieldSpecificationOperand();
                            // A null owner marks the FieldValue as static, selecting the static
                            // getter and setter.
                            var fieldValue = new FieldValue(myInterpreterContext, fieldSpecification, mySubstitution, null);
                            PushValue(fieldValue);
                            break;
                        }
                        case OpcodeValue.Ldsflda:
                        {
                            var fieldSpecification = instruction.GetFieldSpecificationOperand();
                            var fieldValue = new FieldValue(myInterpreterContext, fieldSpecification, mySubstitution, null);
                            PushValueAddress(fieldValue);
                            break;
                        }
                        case OpcodeValue.Stsfld:
                        {
                            // The check runs with no specific value, before the operand is popped,
                            // since a static write does not mutate a stack value.
                            AssertStateChangeAllowed();
                            var fieldSpecification = instruction.GetFieldSpecificationOperand();
                            var value = PopValue();

                            myInterpreterContext.SetStaticFieldValue(fieldSpecification, mySubstitution, value);
                            break;
                        }
                        case OpcodeValue.Stobj:
                        {
                            var metadataType = instruction.GetMetadataTypeOperand();

                            StObj(metadataType);
                            break;
                        }
                        case OpcodeValue.Box:
                        {
                            var metadataType = instruction.GetMetadataTypeOperand();
                            var primitiveValue = PopValue();
                            var boxedValue = myInterpreterContext.Box(primitiveValue, metadataType, mySubstitution);

                            PushValue(boxedValue);
                            break;
                        }
                        case OpcodeValue.Newarr:
                        {
                            var metadataType = instruction.GetMetadataTypeOperand();
                            // The element count is read as Int32 by PopNativeInt.
                            var arrayLength = PopNativeInt();
                            var arrayValue = myInterpreterContext.NewSzArray(metadataType, mySubstitution, arrayLength);

                            PushValue(arrayValue);
                            break;
                        }
                        case OpcodeValue.Ldlen:
                        {
                            var arrayValue = PopValue();
                            // The context returns the length, which is wrapped back into a
                            // primitive interpreter value before pushing.
                            var length = myInterpreterContext.GetArrayLength(arrayValue);
                            var length_u = myInterpreterContext.CreatePrimitiveValue(length);

                            PushValue(length_u);
                            break;
                        }
                        case OpcodeValue.Ldelem:
                        {
                            // Pops index then array, since the array was pushed first.
                            var arrayElement = GetArrayElement();
                            PushValue(arrayElement);
                            break;
                        }
                        case OpcodeValue.Ldelema:
                        {
                            var elementValue = GetArrayElement();
                            // The element is wrapped as a SimpleValue inside the address, so LdInd
                            // on this address returns that element value.
                            PushValueAddress(new SimpleValue(elementValue));
                            break;
                        }
                        case OpcodeValue.Ldelem_U1:
                        case OpcodeValue.Ldelem_I1:
                        case OpcodeValue.Ldelem_U2:
                        case OpcodeValue.Ldelem_I2:
                        case OpcodeValue.Ldelem_U4:
                        case OpcodeValue.Ldelem_I4:
                        case OpcodeValue.Ldelem_I8:
                        case OpcodeValue.Ldelem_I:
                        case OpcodeValue.Ldelem_R4:
                        case OpcodeValue.Ldelem_R8:
                        {
                            var elementType = instruction.Code.Value.ToConversionElementType();
                            var index = PopNativeInt();
                            var arrayValue = PopValue();
                            var primitiveValue = myInterpreterContext.GetArrayElement(arrayValue, index);
                            // The element is converted to the opcode's element type, e.g.
                            // ldelem.u1 truncates to an unsigned byte, and native int resolves per
                            // target bitness.
                            var convertedValue = ConvertPrimitive(primitiveValue, elementType);

                            PushValue(convertedValue);
                            break;
                        }
                        case OpcodeValue.Ldelem_Ref:
                        {
                            var index = PopNativeInt();
                            var arrayValue = PopValue();
                            var elementValue = myInterpreterContext.GetArrayElement(arrayValue, index);

                            PushValue(elementValue);
                            break;
                        }
                        case OpcodeValue.Stelem_I:
                        case OpcodeValue.Stelem_I1:
                        case OpcodeValue.Stelem_I2:
                        case OpcodeValue.Stelem_I4:
                        case OpcodeValue.Stelem_I8:
                        case OpcodeValue.Stelem_R4:
                        case OpcodeValue.Stelem_R8:
                        {
                            var elementType = instruction.Code.Value.ToConversionElementType();
                            // Operands are popped in reverse push order: value, index, array. The
                            // mutation check runs on the array before the element is converted and
                            // written.
                            var valueToStore = PopValue();
                            var index = PopNativeInt();
                            var arrayValue = PopValue();
                            AssertStateChangeAllowed(arrayValue);
                            var convertedValue = ConvertPrimitive(valueToStore, elementType);

                            myInterpreterContext.SetArrayElement(arrayValue, convertedValue, index);
                            break;
                        }
                        case OpcodeValue.Stelem_Ref:
                        case OpcodeValue.Stelem:
                        {
                            // No conversion is done for reference or typed stelem; the value is
                            // stored as popped.
                            var valueToStore = PopValue();
                            var index = PopNativeInt();
                            var arrayValue = PopValue();
                            AssertStateChangeAllowed(arrayValue);
                            myInterpreterContext.SetArrayElement(arrayValue, valueToStore, index);
                            break;
                        }
                        case OpcodeValue.Unbox:
                        case OpcodeValue.Unbox_Any:
                        {
                            var metadataType = instruction.GetMetadataTypeOperand();
                            // Substitution is applied before unboxing so generic type operands
                            // resolve to the frame's concrete types.
                            metadataType = metadataType.SubstituteGenericArguments(mySubstitution);
                            var value = PopValue();

                            ThrowIfNullReference(value);

                            var boxedData = myInterpreterContext.Unbox(metadataType, mySubstitution, value);
                            // The unboxed data must be an instance of the target type; otherwise
                            // an InvalidCastException is raised through
                            // ExpectedInterpreterException with both type names.
                            if (IsInstanceOf(boxedData, metadataType, out var valueType))
                            {
                                //return data address
                                PushValue(new TargetAddressValue(new SimpleValue(boxedData), myInterpreterContext));
                            }
                            else
                            {
                                throw new ExpectedInterpreterException(
                                    new InvalidCastException($"Unable to cast object of type '{valueType.FullName}' to type '{metadataType.FullName}'"));
                            }

                            // unbox.any continues as a load through the address just pushed; LdInd
                            // sees the TargetAddressValue and pushes the unboxed data itself.
                            if (instruction.Code.Value == OpcodeValue.Unbox_Any)
                            {
                                LdIndValueType(metadataType);
                            }

                            break;
                        }
                        case OpcodeValue.Ldtoken:
                        {
                            var operand = instruction.Operand;
                            // The raw operand (type, method or field) is kept on the stack; its
                            // Value throws, so only the Call case can consume it.
                            PushLdtokenOperandValue(operand);
                            break;
                        }
                        case OpcodeValue.Localloc:
                        case OpcodeValue.Refanyval:
                        case OpcodeValue.Ckfinite:
                        case OpcodeValue.Mkrefany:
                        case OpcodeValue.TailCall_:
                            throw InterpreterErrors.NotImplemented(instruction);
                        case OpcodeValue.Endfinally:
                        {
                            // End of a finally clause: continues normally when no exception is
                            // pending, otherwise resumes the search for the next handler or
                            // returns the exception as the result.
                            if (!ProcessEndFinally(instruction, out var unhandledException))
                            {
                                return unhandledException;
                            }

                            break;
                        }
                        case OpcodeValue.Leave:
                        case OpcodeValue.Leave_S:
                        {
                            // Empties the stack and jumps either into an enclosing finally or to
                            // the leave target.
                            ProcessLeave(instruction);
                            break;
                        }
                        case OpcodeValue.Conv_I1:
                        case OpcodeValue.Conv_I2:
                        case OpcodeValue.Conv_I4:
                        case OpcodeValue.Conv_I8:
                        case OpcodeValue.Conv_R4:
                        case OpcodeValue.Conv_R8:
                        case OpcodeValue.Conv_U1:
                        case OpcodeValue.Conv_U2:
                        case OpcodeValue.Conv_U4:
                        case OpcodeValue.Conv_U8:
                        case OpcodeValue.Conv_R_Un:
                        case OpcodeValue.Conv_Ovf_I1_Un:
                        case OpcodeValue.Conv_Ovf_I2_Un:
                        case OpcodeValue.Conv_Ovf_I4_Un:
                        case OpcodeValue.Conv_Ovf_I8_Un:
                        case OpcodeValue.Conv_Ovf_U1_Un:
                        case OpcodeValue.Conv_Ovf_U2_Un:
                        case OpcodeValue.Conv_Ovf_U4_Un:
                        case OpcodeValue.Conv_Ovf_U8_Un:
                        case OpcodeValue.Conv_Ovf_I_Un:
                        case OpcodeValue.Conv_Ovf_U_Un:
                        case OpcodeValue.Conv_Ovf_I1:
                        case OpcodeValue.Conv_Ovf_U1:
                        case OpcodeValue.Conv_Ovf_I2:
                        case OpcodeValue.Conv_Ovf_U2:
                        case OpcodeValue.Conv_Ovf_I4:
                        case OpcodeValue.Conv_Ovf_U4:
                        case OpcodeValue.Conv_Ovf_I8:
                        case OpcodeValue.Conv_Ovf_U8:
                        case OpcodeValue.Conv_I:
                        case OpcodeValue.Conv_Ovf_I:
                        case OpcodeValue.Conv_Ovf_U:
                        case OpcodeValue.Conv_U:
                        {
                            var value = PopValue();
                            // The reference flag is discarded; native-int forms like conv.i and
                            // conv.u are resolved to 32- or 64-bit variants according to the
                            // target before converting.
                            var primitive = myInterpreterContext.AsPrimitive(value, out var wasReference);
                            var resultObject = myClrArithmetic.Conv(instruction.Code.ResolveNativeInt(myInterpreterContext.TargetIs64Bit), primitive);
                            var resultValue = myInterpreterContext.CreatePrimitiveValue(resultObject);
                            PushValue(resultValue);
                            break;
                        }
                        case OpcodeValue.Arglist:
                        {
                            throw InterpreterErrors.NotImplemented(instruction);
                        }
                        case OpcodeValue.Ldftn:
                        {
                            var methodInstantiation = instruction.GetMethodInstantiationOperand();
                            // Keeps the method itself on the stack; the pointer is only usable as
                            // the second argument of a delegate constructor in NewObject.
                            PushValue(new FunctionPointerValue(methodInstantiation));
                            break;
                        }
                        case OpcodeValue.Ldvirtftn:
                        {
                            var valueToCallOn = PopValue();

                            // The target method is resolved against the runtime type of the
                            // object, after stripping a reference wrapper from that type.
                            var ownerMetadataType = myInterpreterContext.GetValueMetadataType(valueToCallOn)
                                .UnwrapFromReferenceType(out _);
                            var methodInstantiation = instruction.GetMethodInstantiationOperand();
                            methodInstantiation = MethodResolutionUtil.LookupVirtualMethod(methodInstantiation, ownerMetadataType, mySubstitution);
                            PushValue(new FunctionPointerValue(methodInstantiation));
                            break;
                        }
                        case OpcodeValue.Endfilter:
                        {
                            // Pops the filter result and either runs the filter's handler or moves
                            // on to the next candidate handler.
                            if (!ProcessEndFilter(out var unhandled))
                            {
                                return unhandled;
                            }

                            break;
                        }
                        case OpcodeValue.Constrained_:
                        {
                            var constrainedTypeMetadata = instruction.GetMetadataTypeOperand();
                            // Only records the type; it takes effect in the next call or callvirt.
                            MarkConstrained(constrainedTypeMetadata);
                            break;
                        }
                        case OpcodeValue.Initobj:
                        {
                            var stackValue = PopStackValue();
                            if (stackValue is TargetAddressValue targetAddressValue)
                            {
                                var actualValue = UnwrapOriginValue(targetAddressValue);
                                var typeToInitialize = instruction.GetMetadataTypeOperand();

                                // An extra local that has never been set gets a fresh value: a
                                // default-constructed instance for value types or a typed null for
                                // reference types. For example, initobj on an unset extra local of
                                // a struct type stores a new instance with no constructor run.
                                if (actualValue is ExtraLocalValue extra && !extra.IsInitialized)
                                {
                                    var value = typeToInitialize.SubstituteGenericArguments(mySubstitution).IsValueType()
                                        ? myInterpreterContext.NewObjectNoConstructor(typeToInitialize, mySubstitution)
                                        : myInterpreterContext.CreateNullReference(typeToInitialize, mySubstitution);
                                    extra.Value = value;
                                }
                                else
                                {
                                    // Existing storage is zeroed in place by the context.
                                    myInterpreterContext.TryFillZeros(actualValue.Value);
                                }
                            }
                            else
                            {
                                throw InterpreterErrors.VerificationError("Instruction 'Initobj' can be called only on address operand");
                            }

                            break;
                        }
                        case OpcodeValue.Sizeof_:
                        {
                            var sizeofType = instruction.GetMetadataTypeOperand();
                            // Reference types give pointer size, value types ask the context; see
                            // SizeOf.
                            var size = SizeOf(sizeofType);
                            var sizeValue = myInterpreterContext.CreatePrimitiveValue(size);
                            PushValue(sizeValue);
                            break;
                        }
                        case OpcodeValue.Cpblk:
                        case OpcodeValue.Cpobj:
                        case OpcodeValue.Initblk:
                        case OpcodeValue.No_:
                        case OpcodeValue.Refanytype:
                        case OpcodeValue.Readonly_:
                        case OpcodeValue.Last:
                            throw InterpreterErrors.NotImplemented(instruction);
                        case OpcodeValue.Nop:
                            // nop, break and the unaligned./volatile. prefixes have no effect in
                            // interpretation.
                            break;
                        case OpcodeValue.Break:
                            break;
                        case OpcodeValue.Unaligned_:
                            break;
                        case OpcodeValue.Volatile_:
                            break;
                        default:
                            // Any opcode not listed above stops interpretation.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return default;
            }

            /// <summary>
            /// A ret with an empty stack is a void return and yields default. Otherwise the top
            /// value is returned as is in nested interpretation, or normalized to the declared
            /// return type at the top level.
            /// </summary>
            private TValue ReturnValue()
            {
                var topValue = TryPopValue();

                if (topValue == null)
                {
                    return default;
                }

                var returnType = myMetadataMethod.Signature.ReturnType;

                if (!myIsTopLevelInterpretation)
                {
                    return topValue;
                }

                return myInterpreterContext.NormalizeReturnValue(returnType, mySubstitution, topValue);
            }

            /// <summary>
            /// Innermost exception context, or null outside any handler.
            /// </summary>
            [CanBeNull]
            private ExceptionContext CurrentExceptionContext => myExceptionContexts.TryPeek();

            /// <summary>
            /// CIL empties the evaluation stack on throw, hence sp = 0. A throw inside the handler
            /// that the current context is running replaces that context's exception; any other
            /// throw opens a new context. The return value is false when no clause in this body
            /// catches the exception, which is then returned through unhandledException.
            /// </summary>
            private bool ProcessThrow(Instruction currentInstruction, [NotNull] TValue exception, out TValue unhandledException)
            {
                unhandledException = null;
                sp = 0;
                if (CurrentExceptionContext == null)
                {
                    myExceptionContexts.Push(new ExceptionContext {Exception = exception});
                }
                else if (ExceptionHandlingUtils.IsNearestHandlerForInstruction(myMethodBody, CurrentExceptionContext.Handler, currentInstruction))
                {
                    CurrentExceptionContext.Exception = exception;
                }
                else
                {
                    myExceptionContexts.Push(new ExceptionContext {Exception = exception});
                }

                if (TryHandleException(currentInstruction, exception, out _))
                {
                    return true;
                }

                unhandledException = exception;
                return false;
            }

            /// <summary>
            /// With an enclosing finally, control goes to its handler first; otherwise straight to
            /// the branch target. Leaving a catch handler ends that exception's lifetime, so its
            /// context is popped.
            /// </summary>
            private void ProcessLeave(Instruction currentInstruction)
            {
                sp = 0;
                var finallyBlock = ExceptionHandlingUtils.TryFindFinallyBlock(myMethodBody, currentInstruction);
                ip = InstructionEx.GetInstructionIndexByOffset(instructions, finallyBlock != null ? finallyBlock.HandlerOffset : currentInstruction.GetBranchTargetInstructionOffset());

                if (ExceptionHandlingUtils.WithinCatchHandler(myMethodBody, currentInstruction))
                {
                    myExceptionContexts.Pop();
                }
            }

            /// <summary>
            /// A finally reached without a pending exception just continues at the next
            /// instruction. With one pending, the search for a handler resumes from this
            /// endfinally, and the found clause becomes the context's handler.
            /// </summary>
            private bool ProcessEndFinally(Instruction currentInstruction, out TValue unhandledException)
            {
                unhandledException = null;
                sp = 0;

                if (CurrentExceptionContext?.Exception == null)
                {
                    return true;
                }

                var exception = CurrentExceptionContext.Exception.NotNull();

                if (TryHandleException(currentInstruction, exception, out CurrentExceptionContext.Handler))
                {
                    return true;
                }

                unhandledException = exception;
                return false;
            }

            /// <summary>
            /// The filter result is read as Int32. Zero rejects the exception, so the search
            /// continues past the current clause. Any non-zero value runs the clause's handler,
            /// with the exception pushed again as its catch argument.
            /// </summary>
            private bool ProcessEndFilter(out TValue unhandled)
            {
                unhandled = null;
                var context = CurrentExceptionContext.NotNull();
                var indicator = myInterpreterContext.AsPrimitive(PopValue(), ElementType.I4);

                if ((int) indicator == 0)
                {
                    if (TryFindNextHandler(context.Exception, context.Handler, out var handler))
                    {
                        PrepareBeforeHandlerExecuting(context.Exception, handler);
                        return true;
                    }

                    unhandled = context.Exception;
                    return false;
                }

                ip = InstructionEx.GetInstructionIndexByOffset(instructions, context.Handler.HandlerOffset);
                PushValue(context.Exception);

                return true;
            }

            /// <summary>
            /// Combines the handler search with jumping to it; handler is null when nothing
            /// matched.
            /// </summary>
            private bool TryHandleException(Instruction currentInstruction, TValue exception, out IMethodBodyExceptionHandler handler)
            {
                if (TryFindHandler(currentInstruction, exception, out handler))
                {
                    PrepareBeforeHandlerExecuting(exception, handler);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Records the clause on the current context, then sets ip. Catch and filter entries
            /// receive the exception on the stack, and finally entries start with an empty stack.
            /// Any other clause kind throws ArgumentOutOfRangeException.
            /// </summary>
            private void PrepareBeforeHandlerExecuting(TValue exception, IMethodBodyExceptionHandler handler)
            {
                CurrentExceptionContext.NotNull().Handler = handler;

                switch (handler.Type)
                {
                    case ExceptionHandlerType.Exception:
                    {
                        ip = InstructionEx.GetInstructionIndexByOffset(instructions, handler.HandlerOffset);
                        PushValue(exception);

                        break;
                    }
                    case ExceptionHandlerType.Filter:
                    {
                        ip = InstructionEx.GetInstructionIndexByOffset(instructions, handler.FilterOffset);
                        PushValue(exception);

                        break;
                    }
                    case ExceptionHandlerType.Finally:
                        ip = InstructionEx.GetInstructionIndexByOffset(instructions, handler.HandlerOffset);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Matching uses the runtime type of the exception object, cast to a class type,
            /// searched from the offset of the throwing instruction.
            /// </summary>
            private bool TryFindHandler(Instruction currentInstruction, TValue exception, out IMethodBodyExceptionHandler handler)
            {
                var valueMetadataType = myInterpreterContext.GetValueMetadataType(exception);
                handler = ExceptionHandlingUtils.TryFindExceptionHandler(myMethodBody, currentInstruction.Offset, (IMetadataClassType) valueMetadataType);
                return handler != null;
            }

            /// <summary>
            /// Continues the search after the given clause; used when a filter rejects the
            /// exception.
            /// </summary>
            private bool TryFindNextHandler(TValue exception, IMethodBodyExceptionHandler current, out IMethodBodyExceptionHandler handler)
            {
                var valueMetadataType = myInterpreterContext.GetValueMetadataType(exception);
                handler = ExceptionHandlingUtils.TryFindNextHandler(myMethodBody, (IMetadataClassType) valueMetadataType, current);
                return handler != null;
            }

            /// <summary>
            /// For a substituted class type: reference types count 8 bytes on a 64-bit target and 4
            /// otherwise; value types take their size from the context. Any non-class type is a
            /// verification error.
            /// </summary>
            private uint SizeOf(IMetadataType metadataType)
            {
                metadataType = metadataType.SubstituteGenericArguments(mySubstitution);
                if (metadataType is IMetadataClassType classType)
                {
                    if (!metadataType.IsValueType())
                    {
                        return myInterpreterContext.TargetIs64Bit ? 8u : 4u;
                    }

                    return myInterpreterContext.SizeOf(classType, mySubstitution);
                }

                throw InterpreterErrors.VerificationError("Class type is expected as argument of 'SizeOf'");
            }

            private TValue GetArrayElement()
            {
                var index = PopNativeInt();
                var value = PopValue();

                return myInterpreterContext.GetArrayElement(value, index);
            }

            /// <summary>
            /// Pop2 yields the top item first, so value2 is the left operand and value1 the right;
            /// for example pushing 7 then 2 and executing sub computes 7 - 2 = 5.
            /// </summary>
            private void EvaluateBinary(Instruction instruction, bool signed)
            {
                (var value1, var value2) = Pop2();

                var clrValue1 = myInterpreterContext.AsPrimitive(value2, out _);
                var clrValue2 = myInterpreterContext.AsPrimitive(value1, out _);

                var valueType1 = clrValue1.GetType().ToElementType();
                var valueType2 = clrValue2.GetType().ToElementType();

                // Integral operands of different element types are brought to one type: the
                // smaller is converted to the larger, e.g. I4 with I8 converts the I4 side to I8.
                // For equal sizes the left operand takes the right's type.
                if (valueType1.IsIntegral() && valueType2.IsIntegral() && valueType1 != valueType2)
                {
                    if (valueType1.Size() > valueType2.Size())
                    {
                        clrValue2 = myClrArithmetic.Conv(clrValue2, valueType1);
                    }
                    else
                    {
                        clrValue1 = myClrArithmetic.Conv(clrValue1, valueType2);
                    }
                }

                try
                {
                    var resultValue = myClrArithmetic.EvaluateBinary(instruction.Code, clrValue1, clrValue2, signed);

                    PushValue(myInterpreterContext.CreatePrimitiveValue(resultValue));
                }
                catch (ArithmeticException exception)
                {
                    throw InterpreterErrors.ExpectedException(exception);
                }
            }

            /// <summary>
            /// True when asType is a base type or implemented interface of the runtime type, or
            /// appears among the COM interfaces the context reports for the value. The runtime type
            /// is returned for error messages.
            /// </summary>
            private bool IsInstanceOf([NotNull] TValue value, [NotNull] IMetadataType asType, out IMetadataType valueMetadataType)
            {
                valueMetadataType = myInterpreterContext.GetValueMetadataType(value);
                if (asType.IsBaseOf(valueMetadataType) || asType.IsImplementedBy(valueMetadataType))
                {
                    return true;
                }

                return myInterpreterContext.GetComInterfaces(value).Contains(asType);
            }

            /// <summary>
            /// A null input always succeeds and yields a null typed as asType. A matching value is
            /// pushed unchanged. A mismatch throws for castclass and pushes a typed null for
            /// isinst.
            /// </summary>
            private void MakeCast([NotNull] IMetadataType asType, [NotNull] Dictionary<IMetadataTypeParameter, IMetadataType> substitution, bool throwOnFail)
            {
                asType = asType.SubstituteGenericArguments(substitution);
                var value = PopValue();

                if (myInterpreterContext.IsNull(value))
                {
                    var nullValue = myInterpreterContext.CreateNullReference(asType, mySubstitution);
                    PushValue(nullValue);
                    return;
                }

                if (IsInstanceOf(value, asType, out var valueType))
                {
                    PushValue(value);
                    return;
                }

                if (throwOnFail)
                {
                    throw new ExpectedInterpreterException(new InvalidCastException($"Unable to cast object of type '{valueType.FullName}' to type '{asType.FullName}'"));
                }

                var nullValue2 = myInterpreterContext.CreateNullReference(asType, mySubstitution);
                PushValue(nullValue2);
            }

            /// <summary>
            /// Delegate constructors with two parameters take a target object and a function
            /// pointer, the latter made by ldftn or ldvirtftn. Other constructors pop their
            /// arguments according to the substituted parameter types, create the object through
            /// the context, then propagate any by-ref argument results back to their slots.
            /// </summary>
            private TValue NewObject(MethodSpecification methodSpecification)
            {
                var constructorParameterCount = methodSpecification.Method.Signature.ParamCount;
                if (methodSpecification.OwnerType.IsDelegate() && constructorParameterCount == 2)
                {
                    var arguments = PopStackValues(constructorParameterCount);
                    if (!(arguments[1] is FunctionPointerValue functionPointerValue))
                    {
                        throw InterpreterErrors.VerificationError($"The second argument for delegate constructing must be function address loaded via {OpCodes.Ldftn} instruction");
                    }

                    return myInterpreterContext.CreateDelegateValue(functionPointerValue.MethodInstantiation, mySubstitution, methodSpecification.OwnerType, arguments[0].Value);
                }

                var parameters = GetSubstitutedParameterTypes(methodSpecification, Array.Empty<IMetadataType>());
                var arg = PopValuesBeforeMethodCall(parameters);
                var args = arg.Select(x => x.Item2).ToArray();
                var argStackValues = arg.Select(x => x.Item1);
                var ownerType = myInterpreterContext.NewObject(methodSpecification, mySubstitution, args);

                ReAssignOutParametersIfNeeded(argStackValues, args, parameters);

                return ownerType;
            }

            private void MarkConstrained(IMetadataType metadataType)
            {
                // Stored until the next call consumes it; see CallMethod.
                constrainedTo = metadataType;
            }

            private T AsPrimitive<T>(TValue value, ElementType elementType)
            {
                return (T) myInterpreterContext.AsPrimitive(value, elementType);
            }

            private long AsAddress(TValue value)
            {
                return (long) myInterpreterContext.AsPrimitive(value, ElementType.I8);
            }

            private T[] AsPrimitives<T>(TValue[] values, ElementType elementType)
            {
                var result = new T[values.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    result[i] = AsPrimitive<T>(values[i], elementType);
                }

                return result;
            }

            /// <summary>
            /// Only reference values can trigger the exception; a null check on a non-reference
            /// value does nothing.
            /// </summary>
            private void ThrowIfNullReference(TValue value)
            {
                if (myInterpreterContext.IsReferenceValue(value) && myInterpreterContext.IsNull(value))
                {
                    throw InterpreterErrors.ExpectedException(new NullReferenceException());
                }
            }

            /// <summary>
            /// Resolves a handle-taking reflection call whose argument came from ldtoken. A type
            /// token supports GetTypeFromHandle directly. With GetFieldFromHandle or
            /// GetMethodFromHandle, a type token on top means the two-argument overload, whose
            /// member token lies below it and is resolved relative to that type. A method or field
            /// token alone supports only the matching one-argument overload. All other combinations
            /// throw.
            /// </summary>
            private void CallLdToken(MethodInstantiation methodInstantiation, LdtokenOperandValue operandValue)
            {
                switch (operandValue.Operand)
                {
                    case IMetadataType metadataType:
                        switch (methodInstantiation.MethodSpecification.Method.Name)
                        {
                            case nameof(Type.GetTypeFromHandle):
                            {
                                var typeToLdToken = myInterpreterContext.GetTypeObject(metadataType, mySubstitution);
                                PushValue(typeToLdToken);
                                return;
                            }
                            case nameof(FieldInfo.GetFieldFromHandle):
                            {
                                if (methodInstantiation.MethodSpecification.Method.Parameters.Length != 2)
                                {
                                    throw InterpreterErrors.VerificationError("Unexpected argument count for FieldInfo.GetFieldFromHandle");
                                }

                                // For the two-argument overload the declaring-type token was
                                // already popped by the caller, so the member token is the next
                                // stack item.
                                if (!(TopStackValue() is LdtokenOperandValue handleToResolveValue))
                                {
                                    throw InterpreterErrors.VerificationError("Unexpected stack value for FieldInfo.GetFieldFromHandle argument");
                                }

                                var handleToResolveValueTyped = (LdtokenOperandValue) PopStackValue();
                                if (handleToResolveValueTyped.Operand is FieldSpecification fieldSpecification)
                                {
                                    var resolvedField = myInterpreterContext.GetFieldInfo(fieldSpecification, metadataType, mySubstitution);
                                    PushValue(resolvedField);
                                    return;
                                }

                                throw InterpreterErrors.VerificationError(
                                    $"Unexpected LdTokenOperandValue type {handleToResolveValue.GetType()} for FieldInfo.GetFieldFromHandle");
                            }
                            case nameof(MethodBase.GetMethodFromHandle):
                            {
                                if (methodInstantiation.MethodSpecification.Method.Parameters.Length == 2)
                                {
                                    if (!(TopStackValue() is LdtokenOperandValue handleToResolveValue))
                                    {
                                        throw InterpreterErrors.VerificationError("Unexpected stack value for MethodBase.MethodBaseGetMethodFromHandle argument");
                                    }

                                    var handleToResolveValueTyped = (LdtokenOperandValue) PopStackValue();
                                    if (handleToResolveValueTyped.Operand is MethodInstantiation handleMethod)
                                    {
                                        var resolvedMethod = myInterpreterContext.GetMethodInfo(handleMethod, metadataType, mySubstitution);
                                        PushValue(resolvedMethod);
                                        return;
                                    }

                                    throw InterpreterErrors.VerificationError(
                                        $"Unexpected LdTokenOperandValue type {handleToResolveValue.GetType()} for MethodBase.MethodBaseGetMethodFromHandle");
                                }

                                throw InterpreterErrors.VerificationError("Unexpected argument count for MethodBase.MethodBaseGetMethodFromHandle");
                            }
                            default:
                                throw InterpreterErrors.NotImplemented($"Unsupported call {methodInstantiation.MethodSpecification.Method} on ldtoken type operand");
                        }
                    case MethodInstantiation operandMethod:
                        if (methodInstantiation.MethodSpecification.Method.Name == nameof(MethodBase.GetMethodFromHandle))
                        {
                            var resolvedMethod = myInterpreterContext.GetMethodInfo(operandMethod, null, mySubstitution);
                            PushValue(resolvedMethod);
                            return;
                        }

                        throw InterpreterErrors.NotImplemented($"Unsupported call {methodInstantiation.MethodSpecification.Method} on ldtoken method operand");
                    case FieldSpecification fieldSpecification:
                        if (methodInstantiation.MethodSpecification.Method.Name == nameof(FieldInfo.GetFieldFromHandle))
                        {
                            var resolvedField = myInterpreterContext.GetFieldInfo(fieldSpecification, null, mySubstitution);
                            PushValue(resolvedField);
                            return;
                        }

                        throw InterpreterErrors.NotImplemented($"Unsupported call {methodInstantiation.MethodSpecification.Method} on ldtoken method operand");
                    default:
                        throw InterpreterErrors.NotImplemented($"Handling Ldtoken operands of type {operandValue.Operand.GetType()} is not supported yet");
                }
            }

            /// <summary>
            /// callvirt shares the call path with virtual dispatch enabled.
            /// </summary>
            private void CallVirtualMethod(MethodInstantiation originInstantiation)
            {
                CallMethod(originInstantiation, true);
            }

            /// <summary>
            /// Pops arguments first, lets hooks handle special cases, then pops 'this', resolves
            /// virtual targets, boxes value-type receivers when needed, and calls the method
            /// through the context. After the call, by-ref argument results and mutations of a
            /// boxed 'this' are written back. Arguments are popped before 'this', matching their
            /// push order.
            /// </summary>
            private void CallMethod(MethodInstantiation methodInstantiation, bool virtualCall = false)
            {
                var parameters = GetSubstitutedParameterTypes(methodInstantiation.MethodSpecification, methodInstantiation.GenericArguments);
                var values = PopValuesBeforeMethodCall(parameters);
                var args = values.Select(x => x.Item2).ToArray();
                var argStackValues = values.Select(x => x.Item1).ToArray();

                // Hooks see the already-popped arguments; the array and nullable hooks pop 'this'
                // themselves.
                if (TryHookMethods(methodInstantiation, args, virtualCall))
                {
                    return;
                }

                // When the context does not allow interpretation of the call, it must at least
                // allow invoking it in the target, or the assertion stops evaluation.
                if (!myInterpreterContext.InterpretationIsAllowed())
                {
                    myInterpreterContext.AssertTargetInvokeAllowed();
                }

                TValue[] finalArgsWithThis;
                TValue oldThisValue = default;
                var hasThis = methodInstantiation.MethodSpecification.Method.Signature.HasThis;
                if (hasThis)
                {
                    // 'this' may be an address, e.g. from ldloca on a struct, so the wrapper is
                    // unwrapped to the original value.
                    var thisValue = UnwrapOriginValue(PopStackValue()).Value;
                    ThrowIfNullReference(thisValue);

                    // The context may short-circuit the call; a null result means nothing is
                    // pushed, as for a void method.
                    if (myInterpreterContext.TryPerformSimplifiedInstanceCall(
                        methodInstantiation,
                        thisValue,
                        args,
                        virtualCall,
                        out var simplifiedInstanceCallResult))
                    {
                        if (simplifiedInstanceCallResult != null)
                        {
                            PushValue(simplifiedInstanceCallResult);
                        }

                        constrainedTo = null;
                        return;
                    }

                    {
                        // Only a constrained. prefix naming an enum type triggers value-type
                        // handling here.
                        var processValueType = constrainedTo != null && constrainedTo.IsEnum();
                        if (virtualCall)
                        {
                            if (processValueType)
                            {
                                methodInstantiation = MethodResolutionUtil.LookupVirtualMethod(methodInstantiation, constrainedTo, mySubstitution);
                            }
                            else
                            {
                                var valueMetadataType = myInterpreterContext.GetValueMetadataType(thisValue);
                                // Calls through generic interfaces on single-dimension arrays with
                                // no lower bounds are resolved by the context, since the array
                                // type has no such method in its metadata.
                                if (valueMetadataType is IMetadataArrayType arrayType && arrayType.Rank == 1 && arrayType.LBounds.Length == 0 &&
                                    methodInstantiation.MethodSpecification.OwnerType.GetGenericArgumentsForType().Any())
                                {
                                    methodInstantiation = myInterpreterContext.LookupGenericInterfaceMethodOnArray(methodInstantiation);
                                }
                                else
                                {
                                    // Otherwise virtual dispatch resolves against the runtime type
                                    // of the receiver.
                                    var actualValueType = myInterpreterContext.GetValueMetadataType(thisValue).UnwrapFromReferenceType(out _);
                                    methodInstantiation = MethodResolutionUtil.LookupVirtualMethod(methodInstantiation, actualValueType, mySubstitution);
                                }
                            }
                        }

                        // A value-type receiver of a virtual method, or an enum-constrained
                        // receiver, is boxed. The original value is kept so changes made to the
                        // boxed copy can be copied back after the call.
                        if ((methodInstantiation.MethodSpecification.OwnerType.IsValueType() &&
                             methodInstantiation.MethodSpecification.Method.IsVirtual) | processValueType)
                        {
                            oldThisValue = thisValue;
                            thisValue = myInterpreterContext.BoxThis(thisValue, constrainedTo, mySubstitution);
                        }
                    }
                    // Final argument array is 'this' followed by the declared arguments.
                    finalArgsWithThis = new TValue[args.Length + 1];
                    finalArgsWithThis[0] = thisValue;
                    Array.Copy(args, 0, finalArgsWithThis, 1, args.Length);
                }
                else
                {
                    if (virtualCall)
                    {
                        throw InterpreterErrors.VerificationError("Virtual call cannot be done on static methods");
                    }

                    finalArgsWithThis = args;
                }

                constrainedTo = null;
                var value = myInterpreterContext.CallMethod(methodInstantiation, mySubstitution, finalArgsWithThis);
                // 'this' is skipped so the values line up with the parameter types and stack
                // wrappers collected before the call.
                var parametersToProcess = !hasThis ? finalArgsWithThis : finalArgsWithThis.Skip(1);
                ReAssignOutParametersIfNeeded(argStackValues, parametersToProcess, parameters);

                // Copy-back happens only if boxing took place and the context supports copying.
                if (oldThisValue != null && myInterpreterContext.IsCopyToSupported())
                {
                    myInterpreterContext.CopyTo(finalArgsWithThis[0], oldThisValue);
                }

                if (value != null)
                {
                    var returnValue = myIsTopLevelInterpretation ? myInterpreterContext.NormalizeReturnValue(methodInstantiation.MethodSpecification.Method.ReturnValue.Type, mySubstitution, value) : value;
                    PushValue(returnValue);
                }
            }

            /// <summary>
            /// Walks the three sequences in parallel and requires equal lengths. For each
            /// by-reference parameter the context decides whether the call produced a new value,
            /// and that value is written into the original slot: frame local, frame argument, field
            /// or synthetic variable. Extra locals need no write-back, and any other wrapper kind
            /// throws.
            /// </summary>
            private void ReAssignOutParametersIfNeeded(
                IEnumerable<IDebuggerStackValue> debuggerStackValues,
                IEnumerable<TValue> parameterValues,
                IEnumerable<IMetadataType> parameterTypes)
            {
                var debuggerStackValuesArr = debuggerStackValues.ToArray();
                var parameterValuesArr = parameterValues.ToArray();
                var parameterTypesArr = parameterTypes.ToArray();

                var count = debuggerStackValuesArr.Length;
                if (parameterValuesArr.Length != count || parameterTypesArr.Length != count)
                {
                    throw new VerificationException($"Number of items in {nameof(debuggerStackValues)}, {nameof(parameterValues)} and {nameof(parameterTypes)} aren't the same");
                }

                for (var i = 0; i < count; i++)
                {
                    var parameterType = parameterTypesArr[i];
                    var parameterValue = parameterValuesArr[i];
                    var argStackValue = debuggerStackValuesArr[i];
                    if (parameterType is IMetadataReferenceType)
                    {
                        var addressValue = argStackValue as IPossibleManagedPointer;
                        var isByRef = addressValue != null && addressValue.IsByRef;
                        if (myInterpreterContext.TryReAssignParameterAfterMethodCall(parameterValue, parameterType, mySubstitution, isByRef, out var newValue))
                        {
                            switch (argStackValue)
                            {
                                case LocalVarValue localVarValue:
                                    localVarValue.Value = newValue;
                                    break;
                                case ArgValue argValue:
                                    argValue.Value = newValue;
                                    break;
                                case FieldValue fieldValue:
                                    fieldValue.Value = newValue;
                                    break;
                                case SyntheticVariable syntheticVariable:
                                    myInterpreterContext.SetSyntheticVariable(syntheticVariable.Name, newValue, syntheticVariable.ClassType, mySubstitution);
                                    break;
                                case ExtraLocalValue _:
                                    //no need value was stored back
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Tried in order: multidimensional array accessors, Nullable members, then debugger
            /// intrinsics; the first that returns true handles the call entirely.
            /// </summary>
            private bool TryHookMethods(MethodInstantiation methodInstantiation, TValue[] args, bool virtualCall = false)
            {
                if (TryHookArrayMethods(methodInstantiation, args, virtualCall))
                {
                    return true;
                }

                if (TryHookNullableMethods(methodInstantiation, args, virtualCall))
                {
                    return true;
                }

                if (TryHookIntrinsics(methodInstantiation, args, virtualCall))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Handles calls to the intrinsic helper type by its full name, never calling the
            /// target. For any method name on that type other than the four listed, nothing happens
            /// and the call still counts as handled.
            /// </summary>
            private bool TryHookIntrinsics(MethodInstantiation methodInstantiation, TValue[] args, bool virtualCall)
            {
                var methodSpecification = methodInstantiation.MethodSpecification;
                if (methodSpecification.OwnerType.FullName == "Microsoft.VisualStudio.Debugger.Clr.IntrinsicMethods")
                {
                    var methodName = methodSpecification.Method.Name;
                    switch (methodName)
                    {
                        case "GetObjectByAlias":
                        {
                            if (args.Length != 1)
                            {
                                throw InterpreterErrors.InternalError($"Unexpected argument count for intrinsic {methodName}");
                            }

                            var aliasValue = args[0];
                            var alias = myInterpreterContext.AsString(aliasValue);
                            var userObject = myInterpreterContext.GetUserObject(alias);
                            // An alias first resolves to a user object; otherwise the synthetic
                            // variable of that name supplies the value.
                            var value = userObject ?? myInterpreterContext.GetSyntheticVariable(alias).Item1;
                            PushValue(value);
                            break;
                        }
                        case "GetObjectAtAddress":
                        {
                            if (args.Length != 1)
                            {
                                throw InterpreterErrors.InternalError($"Unexpected argument count for intrinsic {methodName}");
                            }

                            var addressValue = args[0];
                            // The address argument is read as an unsigned 64-bit value and
                            // reinterpreted as signed for the context call.
                            var address = (ulong) myInterpreterContext.AsPrimitive(addressValue, ElementType.U8);
                            var value = myInterpreterContext.GetReferenceFromAddress((long) address);
                            PushValue(value);
                            break;
                        }
                        case "CreateVariable":
                        {
                            if (args.Length != 4)
                            {
                                throw InterpreterErrors.InternalError($"Unexpected argument count for intrinsic {methodName}");
                            }

                            // ip already points past the call, so ip - 8 is the seventh
                            // instruction before it; it must be a ldtoken whose operand gives the
                            // variable's type. For example, a call at index 19 leaves ip at 20 and
                            // checks index 12. Nothing is pushed for this call.
                            if (ip - 8 < 0 || instructions[ip - 8].Code != OpCodes.Ldtoken)
                            {
                                throw InterpreterErrors.InternalError($"Unexpected  intrinsic {methodName} call");
                            }

                            var name = myInterpreterContext.AsString(args[1]);
                            var type = (IMetadataType) instructions[ip - 8].Operand;
                            myInterpreterContext.CreateSyntheticVariable(name, type, mySubstitution);
                            break;
                        }
                        case "GetVariableAddress":
                        {
                            if (args.Length != 1)
                            {
                                throw InterpreterErrors.InternalError($"Unexpected argument count for intrinsic {methodName}");
                            }

                            var name = myInterpreterContext.AsString(args[0]);
                            var syntheticVariable = myInterpreterContext.GetSyntheticVariable(name);
                            // Pushes an address of a SyntheticVariable, so stind-style stores and
                            // by-ref calls update the variable by name.
                            PushValueAddress(new SyntheticVariable(syntheticVariable.Item1, name, syntheticVariable.Item2));
                            break;
                        }
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reads Nullable fields directly for core-library Nullable types. HasValue accepts
            /// either of the two field names listed, and GetValueOrDefault reads the value field.
            /// If the field is missing, or for get_Value and other members, false is returned and
            /// the normal call path runs.
            /// </summary>
            private bool TryHookNullableMethods(MethodInstantiation methodInstantiation, TValue[] args, bool virtualCall)
            {
                var methodSpecification = methodInstantiation.MethodSpecification;
                var ownerType = methodSpecification.OwnerType;
                if (ownerType.IsRuntimeCoreLibType() && ownerType.IsNullable())
                {
                    switch (methodSpecification.Method.Name)
                    {
                        case "get_" + nameof(Nullable<int>.HasValue):
                        {
                            var field = ownerType.Type.GetFields().FirstOrDefault(metadataField => metadataField.Name == "hasValue" || metadataField.Name == "has_value");
                            if (field == null)
                            {
                                return false;
                            }

                            // The receiver is popped here because CallMethod has not yet popped
                            // 'this' when hooks run.
                            var owner = UnwrapOriginValue(PopStackValue()).Value;
                            var value = myInterpreterContext.GetFieldValue(new FieldSpecification(field, ownerType), mySubstitution, owner);

                            PushValue(value);
                            return true;
                        }
                        case nameof(Nullable<int>.GetValueOrDefault):
                        {
                            var field = ownerType.Type.GetFields().FirstOrDefault(metadataField => metadataField.Name == "value");
                            if (field == null)
                            {
                                return false;
                            }

                            var owner = UnwrapOriginValue(PopStackValue()).Value;
                            var value = myInterpreterContext.GetFieldValue(new FieldSpecification(field, ownerType), mySubstitution, owner);

                            PushValue(value);
                            return true;
                        }
                        case "get_" + nameof(Nullable<int>.Value):
                            return false;
                    }
                }

                return false;
            }

            /// <summary>
            /// Handles the runtime-provided Get and Set accessors of array methods: indexes come
            /// from the popped arguments and the array is popped here as the receiver. Any other
            /// array method is not implemented.
            /// </summary>
            private bool TryHookArrayMethods(MethodInstantiation methodInstantiation, TValue[] args, bool virtualCall)
            {
                if (methodInstantiation.MethodSpecification.Method is IMetadataArrayMethod arrayMethod)
                {
                    switch (arrayMethod.Name)
                    {
                        case "Get":
                        {
                            var arrayValue = PopStackValue();
                            // Each index is read as Int32; e.g. a two-dimensional Get has two
                            // index arguments.
                            var indexes = AsPrimitives<int>(args, ElementType.I4);
                            var elemValue = myInterpreterContext.GetArrayElement(arrayValue.Value, indexes);
                            PushValue(elemValue);
                            break;
                        }
                        case "Set":
                        {
                            // For Set, the value to store is the last argument, after the indexes;
                            // the array sits on the stack below them.
                            var valueToSet = args[args.Length - 1];
                            var arrayValue = PopStackValue();
                            var indexes = AsPrimitives<int>(args.Take(args.Length - 1).ToArray(), ElementType.I4);

                            myInterpreterContext.SetArrayElement(arrayValue.Value, valueToSet, indexes);
                            break;
                        }
                        default:
                            throw InterpreterErrors.NotImplemented($"Calling of array method {arrayMethod.Name} is not supported");
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Handles RuntimeHelpers.InitializeArray with a ldtoken field operand on top. The
            /// field token is turned into a handle in the target, then the token and the array are
            /// popped and the real method is called with both. Any other method returns false; the
            /// right name and owner with a wrong operand throws.
            /// </summary>
            private bool TryArrayInitializeCall(MethodInstantiation methodInstantiation)
            {
                var methodSpecification = methodInstantiation.MethodSpecification;
                if (methodSpecification.Method.Name != nameof(RuntimeHelpers.InitializeArray) ||
                    methodSpecification.OwnerType.FullName != "System.Runtime.CompilerServices.RuntimeHelpers")
                {
                    return false;
                }

                if (!(TopStackValue() is LdtokenOperandValue ldToken) || !(ldToken.Operand is FieldSpecification fieldInfoMetadata))
                {
                    throw new Exception("Unexpected parameters for InitializeArray method");
                }

                var fieldInfoHandle = myInterpreterContext.GetFieldInfoHandle(fieldInfoMetadata, null, mySubstitution, true);
                PopStackValue();
                var array = PopStackValue();
                myInterpreterContext.CallMethod(methodInstantiation, mySubstitution, new[] {array.Value, fieldInfoHandle});

                return true;
            }

            /// <summary>
            /// Indices below the frame count read frame locals; the rest up to the body's local
            /// count map into extraLocals, created empty on first use. For example, with 3 frame
            /// locals and 5 body locals, index 4 reads extraLocals[1]. Larger indices are
            /// verification errors.
            /// </summary>
            private IDebuggerStackValue LoadLocal(int variableIndex)
            {
                if (variableIndex < originFrameLocalsCount)
                {
                    return GetPhysicalLocalVar(variableIndex);
                }

                if (variableIndex < generatedLocalsCount)
                {
                    var index = variableIndex - originFrameLocalsCount;
                    var localVarValue = extraLocals[index];
                    if (localVarValue == null)
                    {
                        localVarValue = extraLocals[index] = new ExtraLocalValue();
                    }

                    return localVarValue;
                }

                throw InterpreterErrors.VerificationError($"Attempt to load from non-existent slot {variableIndex}");
            }

            /// <summary>
            /// Frame locals are checked for permission against their current value before writing.
            /// An existing extra slot is updated in place, so addresses taken earlier with ldloca
            /// see the new value; otherwise a new slot is made.
            /// </summary>
            private void StoreLocal(IDebuggerStackValue value, int variableIndex)
            {
                if (variableIndex < originFrameLocalsCount)
                {
                    AssertStateChangeAllowed(GetPhysicalLocalVar(variableIndex).Value);
                    SetPhysicalLocalVar(variableIndex, value);
                    return;
                }

                if (variableIndex < generatedLocalsCount)
                {
                    var index = variableIndex - originFrameLocalsCount;
                    var localVariableValue = extraLocals[index];

                    if (localVariableValue != null)
                    {
                        localVariableValue.Value = value.Value;
                        return;
                    }

                    extraLocals[index] = new ExtraLocalValue(value.Value);
                    return;
                }

                throw InterpreterErrors.VerificationError($"Attempt to store into non-existent slot {variableIndex}");
            }

            /// <summary>
            /// Null for an empty stack, used by ret to detect a void return.
            /// </summary>
            [CanBeNull]
            private TValue TryPopValue()
            {
                if (sp == 0)
                {
                    return null;
                }

                return PopValue();
            }

            /// <summary>
            /// Fills the result from the end so result[0] is the deepest item; after pushing a then
            /// b, PopStackValues(2) returns [a, b].
            /// </summary>
            private IDebuggerStackValue[] PopStackValues(int count)
            {
                var result = new IDebuggerStackValue[count];
                for (var i = count - 1; i >= 0; i--)
                {
                    result[i] = PopStackValue();
                }

                return result;
            }

            /// <summary>
            /// Each parameter type is first resolved against the method's own owner and generic
            /// arguments, then against the frame substitution.
            /// </summary>
            private IMetadataType[] GetSubstitutedParameterTypes(MethodSpecification methodSpecification, IMetadataType[] methodGenericParameters)
            {
                return methodSpecification.Method.Parameters.Select(x => x.Type.SubstituteGenericArguments(methodSpecification, methodGenericParameters)
                    .SubstituteGenericArguments(mySubstitution)).ToArray();
            }

            /// <summary>
            /// Pops one stack item per parameter, last parameter first. Plain parameters pass their
            /// value. By-reference parameters accept either a wrapper that is already a by-ref
            /// managed pointer, or a TargetAddressValue: for a tracked slot the context prepares
            /// the slot's value and the slot is recorded for later write-back, while an extra local
            /// passes a default value of the referenced type. Anything else throws.
            /// </summary>
            private (IDebuggerStackValue, TValue)[] PopValuesBeforeMethodCall(IMetadataType[] parameters)
            {
                var result = new (IDebuggerStackValue, TValue)[parameters.Length];
                for (var i = parameters.Length - 1; i >= 0; i--)
                {
                    var stackValue = PopStackValue();
                    var type = parameters[i];
                    if (!type.IsReferenceType())
                    {
                        result[i] = (stackValue, stackValue.Value);
                        continue;
                    }

                    switch (stackValue)
                    {
                        case IPossibleManagedPointer managedPtr when managedPtr.IsByRef:
                            result[i] = (stackValue, stackValue.Value);
                            break;
                        case TargetAddressValue targetAddress:
                        {
                            switch (targetAddress.OriginValue)
                            {
                                case LocalVarValue _:
                                case ArgValue _:
                                case FieldValue _:
                                case SyntheticVariable _:
                                    var actualValue = myInterpreterContext.PrepareManagedReferenceArgBeforeCall(targetAddress.OriginValue.Value, type, mySubstitution);
                                    result[i] = (targetAddress.OriginValue, actualValue);
                                    break;
                                case ExtraLocalValue _:
                                    var valueType = ((IMetadataReferenceType) type).Type;
                                    var value = myInterpreterContext.CreateDefaultValue(valueType, mySubstitution);

                                    result[i] = (targetAddress.OriginValue, value);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return result;
            }

            private TValue[] PopValues(int count)
            {
                var result = new TValue[count];

                for (var i = count - 1; i >= 0; i--)
                {
                    result[i] = PopValue();
                }

                return result;
            }

            /// <summary>
            /// The stack array is sized MaxStack, so pushing beyond it raises
            /// IndexOutOfRangeException from the array access.
            /// </summary>
            private void PushValue(IDebuggerStackValue value)
            {
                myDebuggerStack[sp++] = value;
            }

            private void PushValue(TValue value)
            {
                PushValue(new SimpleValue(value));
            }

            /// <summary>
            /// Wraps any slot wrapper as an address; its Value later gives the numeric address from
            /// the context.
            /// </summary>
            private void PushValueAddress(IDebuggerStackValue value)
            {
                myDebuggerStack[sp++] = new TargetAddressValue(value, myInterpreterContext);
            }

            private void PushLdtokenOperandValue(object operand)
            {
                myDebuggerStack[sp++] = new LdtokenOperandValue(operand);
            }

            /// <summary>
            /// Extracts the primitive, resolves native-int element types for the target, converts
            /// with the arithmetic engine and rewraps the result.
            /// </summary>
            private TValue ConvertPrimitive(TValue value, ElementType toType)
            {
                var primitive = myInterpreterContext.AsPrimitive(value, out _);
                toType = toType.ResolveNativeInt(myInterpreterContext.TargetIs64Bit);
                var converted = myClrArithmetic.Conv(primitive, toType);

                return myInterpreterContext.CreatePrimitiveValue(converted);
            }

            /// <summary>
            /// Native ints are read as 32-bit values, so array lengths and indices are handled as
            /// int regardless of target bitness.
            /// </summary>
            private int PopNativeInt()
            {
                return PopInt32();
            }

            private int PopInt32()
            {
                return PopPrimitive<int>(ElementType.I4);
            }

            private T PopPrimitive<T>(ElementType elementType) where T : struct
            {
                var value = PopValue();
                return AsPrimitive<T>(value, elementType);
            }

            private TValue PopValue()
            {
                return PopStackValue().Value;
            }

            /// <summary>
            /// An empty stack triggers Assertion.Fail; otherwise the top item is removed and
            /// returned.
            /// </summary>
            private IDebuggerStackValue PopStackValue()
            {
                if (sp == 0)
                {
                    Assertion.Fail("Can't pop value: stack is empty");
                }

                return myDebuggerStack[--sp];
            }

            [CanBeNull]
            private IDebuggerStackValue TopStackValue()
            {
                if (sp == 0)
                {
                    return null;
                }

                return myDebuggerStack[sp - 1];
            }

            /// <summary>
            /// Returns the top item first, then the one below it.
            /// </summary>
            private (TValue, TValue) Pop2()
            {
                (var value1, var value2) = PopStackValues2();
                return (value1.Value, value2.Value);
            }

            private (IDebuggerStackValue, IDebuggerStackValue) PopStackValues2()
            {
                var debuggerValue2 = PopStackValue();
                var debuggerValue1 = PopStackValue();
                return (debuggerValue2, debuggerValue1);
            }

            private long PopAddress()
            {
                return PopPrimitive<long>(ElementType.I8);
            }

            /// <summary>
            /// Reads the top without a bounds check, so the stack must hold at least one item.
            /// </summary>
            private void DupValue()
            {
                myDebuggerStack[sp] = myDebuggerStack[sp - 1];
                sp++;
            }

            /// <summary>
            /// Pops one value and branches when the predicate holds; otherwise execution continues
            /// at the next instruction.
            /// </summary>
            private void Branch1(Instruction instruction, Func<TValue, bool> condition)
            {
                var value = PopValue();

                if (condition(value))
                {
                    ip = instruction.GetBranchTargetInstructionIndex(instructions);
                }
            }

            /// <summary>
            /// Prepares both operands of a compare or conditional branch and returns them top
            /// first. Two references compare by their addresses, and a reference paired with a
            /// non-reference is a verification error. When either primitive came from a reference,
            /// both are widened to I8 so the engine sees matching types.
            /// </summary>
            private (object, object) Pop2PrimitivesForOp(Opcode opcode, bool referencesAllowed)
            {
                (var value2, var value1) = Pop2();

                var value1IsRef = myInterpreterContext.IsReferenceValue(value1);
                var value2IsRef = myInterpreterContext.IsReferenceValue(value2);
                object primitiveValue1, primitiveValue2;
                if (value1IsRef && value2IsRef)
                {
                    primitiveValue1 = myInterpreterContext.GetReferenceAddress(value1);
                    primitiveValue2 = myInterpreterContext.GetReferenceAddress(value2);
                }
                else if (value1IsRef ^ value2IsRef)
                {
                    throw InterpreterErrors.VerificationError($"Instruction '{opcode}' cannot be applied to a reference and non-reference");
                }
                else
                {
                    primitiveValue1 = myInterpreterContext.AsPrimitive(value1, out var wasReference1);
                    primitiveValue2 = myInterpreterContext.AsPrimitive(value2, out var wasReference2);

                    if (wasReference1 || wasReference2)
                    {
                        primitiveValue1 = myClrArithmetic.Conv(primitiveValue1, ElementType.I8);
                        primitiveValue2 = myClrArithmetic.Conv(primitiveValue2, ElementType.I8);
                    }
                }

                return (primitiveValue2, primitiveValue1);
            }

            /// <summary>
            /// The second-from-top item is the left operand; for example pushing 3 then 5 and
            /// executing blt branches because 3 &lt; 5.
            /// </summary>
            private void Branch2(Instruction instruction, bool referencesAllowed)
            {
                (var value2, var value1) = Pop2PrimitivesForOp(instruction.Code, referencesAllowed);

                if (myClrArithmetic.ShouldBranch(instruction.Code, value1, value2))
                {
                    ip = instruction.GetBranchTargetInstructionIndex(instructions);
                }
            }

            /// <summary>
            /// Pushes the Int32 result of the comparison, 1 or 0 as produced by the arithmetic
            /// engine.
            /// </summary>
            private void Compare2AndPushResult(Opcode opcode, bool referencesAllowed)
            {
                var compare2 = Compare2(opcode, referencesAllowed);
                PushValue(myInterpreterContext.CreatePrimitiveValue(compare2));
            }

            private int Compare2(Opcode opcode, bool referencesAllowed)
            {
                (var value2, var value1) = Pop2PrimitivesForOp(opcode, referencesAllowed);
                return myClrArithmetic.Compare(opcode, value1, value2);
            }

            /// <summary>
            /// Three cases, tried in order. An address created by this interpreter yields its
            /// origin wrapper, so no memory access is needed. A by-ref value is dereferenced by the
            /// context. Anything else is taken as a numeric address and read with the supplied
            /// reader.
            /// </summary>
            private void LdInd(Func<long, TValue> readValueFromMemory)
            {
                var stackValue = PopStackValue();
                if (stackValue is TargetAddressValue targetAddress)
                {
                    PushValue(targetAddress.OriginValue);
                    return;
                }

                stackValue = UnwrapOriginValue(stackValue);

                if (IsByRefValue(stackValue))
                {
                    var actualValue = myInterpreterContext.DereferenceByRef(stackValue.Value);
                    PushValue(actualValue);
                    return;
                }

                var address = AsPrimitive<long>(stackValue.Value, ElementType.I8);
                var primitiveValue = readValueFromMemory(address);
                PushValue(primitiveValue);
            }

            private void LdInd(ElementType elementType)
            {
                // Native int is resolved to the target's pointer width before the memory read.
                LdInd(address => myInterpreterContext.CopyValueFromMemory(address, elementType.ResolveNativeInt(myInterpreterContext.TargetIs64Bit)));
            }

            private void LdIndRef()
            {
                LdInd(address => myInterpreterContext.GetReferenceFromAddress(address));
            }

            private void LdIndValueType(IMetadataType requiredMetadataType)
            {
                LdInd(address => myInterpreterContext.CopyValueFromMemory(address, requiredMetadataType, mySubstitution));
            }

            private void StIndRef()
            {
                StValue((address, value) =>
                {
                    myInterpreterContext.WriteReferenceAddressToMemory(address, value);
                });
            }

            private void StInd(ElementType elementType)
            {
                StValue((address, value) =>
                {
                    myInterpreterContext.CopyValueToMemory(address, value, elementType.ResolveNativeInt(myInterpreterContext.TargetIs64Bit));
                });
            }

            private void StObj(IMetadataType metadataType)
            {
                StValue((address, value) =>
                {
                    myInterpreterContext.CopyValueToMemory(address, value, metadataType, mySubstitution);
                });
            }

            /// <summary>
            /// Pops the value, then the destination below it. A raw ArgValue or LocalVarValue, as
            /// pushed by ldarg or ldloc of a by-ref slot, is written directly. An address of a
            /// synthetic variable updates it by name. Any other destination is converted to a
            /// numeric address and written through the supplied storer.
            /// </summary>
            private void StValue(Action<long, TValue> storeByAddress)
            {
                var primitiveValueValue = UnwrapOriginValue(PopStackValue());
                var debuggerAddressValue = PopStackValue();

                if (debuggerAddressValue is ArgValue argValue)
                {
                    argValue.Value = primitiveValueValue.Value;
                    return;
                }

                if (debuggerAddressValue is LocalVarValue localValue)
                {
                    localValue.Value = primitiveValueValue.Value;
                    return;
                }

                if (debuggerAddressValue is TargetAddressValue targetAddressValue && targetAddressValue.OriginValue is SyntheticVariable variable)
                {
                    myInterpreterContext.SetSyntheticVariable(variable.Name, primitiveValueValue.Value, variable.ClassType, mySubstitution);
                    return;
                }

                // For a TargetAddressValue this asks the context for the origin's address; for a
                // primitive it reads the value as I8.
                var address = AsAddress(debuggerAddressValue.Value);
                storeByAddress(address, primitiveValueValue.Value);
            }

            /// <summary>
            /// Strips any number of address wrappers, so an address of an address resolves to the
            /// innermost slot.
            /// </summary>
            protected static IDebuggerStackValue UnwrapOriginValue(IDebuggerStackValue stackValue)
            {
                if (stackValue is TargetAddressValue targetAddressValue)
                {
                    return UnwrapOriginValue(targetAddressValue.OriginValue);
                }

                return stackValue;
            }

            /// <summary>
            /// Either the context reports the value as by-ref, or the wrapper is a slot flagged as
            /// a managed pointer.
            /// </summary>
            private bool IsByRefValue(IDebuggerStackValue value)
            {
                return myInterpreterContext.IsByRef(value.Value) || (value is IPossibleManagedPointer pm && pm.IsByRef);
            }

            private void AssertStateChangeAllowed(TValue changedValue = null)
            {
               myInterpreterContext.AssertStateChangeAllowed(changedValue);
            }

            /// <summary>
            /// State of one exception: the clause currently chosen for it and the exception object,
            /// which stays null until set.
            /// </summary>
            private class ExceptionContext
            {
                public IMethodBodyExceptionHandler Handler;
                [CanBeNull]
                public TValue Exception;
            }
        }

        /// <summary>
        /// Element of the interpreter stack; implementations differ in whether Value is a snapshot,
        /// a live slot view, or unavailable.
        /// </summary>
        public interface IDebuggerStackValue
        {
            TValue Value { get; }
        }

        /// <summary>
        /// Marks wrappers whose slot may hold a managed pointer, so call and load paths can pass or
        /// dereference it as such.
        /// </summary>
        public interface IPossibleManagedPointer
        {
            bool IsByRef { get; }
        }

        public class SimpleValue : IDebuggerStackValue
        {
            public SimpleValue(TValue value)
            {
                Value = value;
            }

            public TValue Value { get; }
        }


        /// <summary>
        /// Address of another stack value. OriginValue lets loads, stores and by-ref calls reach
        /// the original slot. Value asks the context for the numeric address on each access.
        /// </summary>
        public class TargetAddressValue : IDebuggerStackValue
        {
            private readonly IInterpreterContext<TValue> myContext;

            public IDebuggerStackValue OriginValue { get; }

            public TargetAddressValue(IDebuggerStackValue originValue,
                IInterpreterContext<TValue> context)
            {
                OriginValue = originValue;
                myContext = context;
            }

            public TValue Value
            {
                get
                {
                    var valueAddress = myContext.GetValueAddress(OriginValue.Value);
                    return myContext.CreatePrimitiveValue(valueAddress);
                }
            }
        }

        /// <summary>
        /// Slot for a local that does not exist in the debugger frame. It starts uninitialized, and
        /// reading Value before any store throws an internal error; IsInitialized lets initobj tell
        /// the two states apart.
        /// </summary>
        public class ExtraLocalValue : IDebuggerStackValue
        {
            public ExtraLocalValue()
            {
            }

            public ExtraLocalValue(TValue value)
            {
                Value = value;
            }

            [CanBeNull]
            private TValue myValue;

            public bool IsInitialized => myValue != null;

            [NotNull]
            public TValue Value
            {
                [NotNull] get => myValue ?? throw InterpreterErrors.InternalError("An attempt to get value of unitialized synthetic local variable");
                [CanBeNull]
                set => myValue = value;
            }
        }

        /// <summary>
        /// Placeholder for a ldtoken result. Only the Call handling, InitializeArray and
        /// handle-resolution hooks can consume it, since taking Value throws.
        /// </summary>
        public class LdtokenOperandValue : IDebuggerStackValue
        {
            public object Operand { get; }

            public LdtokenOperandValue(object operand)
            {
                Operand = operand;
            }

            public TValue Value => throw InterpreterErrors.InternalError("Creating of raw RuntimeHandle objects is not supported");
        }

        /// <summary>
        /// Method pushed by ldftn or ldvirtftn; only delegate construction reads it, and taking
        /// Value throws.
        /// </summary>
        public class FunctionPointerValue : IDebuggerStackValue
        {
            public MethodInstantiation MethodInstantiation { get; }

            public FunctionPointerValue(MethodInstantiation methodInstantiation)
            {
                MethodInstantiation = methodInstantiation;
            }

            public TValue Value => throw new NotSupportedYetException("Raw method pointers are not supported");
        }

        /// <summary>
        /// Live view of a frame argument: every read and write goes through the context by index,
        /// so the value is never cached.
        /// </summary>
        public class ArgValue : IDebuggerStackValue, IPossibleManagedPointer
        {
            private readonly int myIndex;
            private readonly IInterpreterContext<TValue> myInterpreterContext;

            public ArgValue(int index, bool isByRef, IInterpreterContext<TValue> interpreterContext)
            {
                IsByRef = isByRef;
                myIndex = index;
                myInterpreterContext = interpreterContext;
            }

            public bool IsByRef { get; }

            public TValue Value
            {
                get => myInterpreterContext.GetArgument(myIndex);
                set => myInterpreterContext.SetArgument(myIndex, value);
            }
        }

        /// <summary>
        /// Live view of a frame local, read and written through the context by index on every
        /// access.
        /// </summary>
        public class LocalVarValue : IDebuggerStackValue, IPossibleManagedPointer
        {
            private readonly int myIndex;
            private readonly IInterpreterContext<TValue> myInterpreterContext;

            public LocalVarValue(int index, bool isByRef, IInterpreterContext<TValue> interpreterContext)
            {
                IsByRef = isByRef;
                myIndex = index;
                myInterpreterContext = interpreterContext;
            }


            public bool IsByRef { get; }

            public TValue Value
            {
                get => myInterpreterContext.GetLocal(myIndex);
                set => myInterpreterContext.SetLocal(myIndex, value);
            }
        }

        /// <summary>
        /// Snapshot of a synthetic variable's value with its name and type. Writes to it go by name
        /// through SetSyntheticVariable rather than through this object.
        /// </summary>
        private class SyntheticVariable : IDebuggerStackValue
        {
            public SyntheticVariable(TValue value, string name, IMetadataType classType)
            {
                Value = value;
                Name = name;
                ClassType = classType;
            }

            public string Name { get; }

            public TValue Value { get; }
            public IMetadataType ClassType { get; }
        }

        /// <summary>
        /// Live view of a field; a null owner selects the static accessors. Every read and write
        /// goes through the context with the stored substitution.
        /// </summary>
        private class FieldValue : IDebuggerStackValue
        {
            private readonly IInterpreterContext<TValue> myInterpreter;
            private readonly FieldSpecification myFieldSpecification;
            private readonly IDictionary<IMetadataTypeParameter, IMetadataType> mySubstitution;
            [CanBeNull]
            private readonly TValue myOwner;

            public FieldValue(
                IInterpreterContext<TValue> interpreter,
                FieldSpecification fieldSpecification,
                IDictionary<IMetadataTypeParameter, IMetadataType> substitution,
                [CanBeNull] TValue owner)
            {
                myInterpreter = interpreter;
                myFieldSpecification = fieldSpecification;
                mySubstitution = substitution;
                myOwner = owner;
            }

            private bool IsStatic => myOwner == null;

            public TValue Value
            {
                get
                {
                    if (!IsStatic)
                    {
                        return myInterpreter.GetFieldValue(myFieldSpecification, mySubstitution, myOwner);
                    }

                    return myInterpreter.GetStaticFieldValue(myFieldSpecification, mySubstitution);
                }
                set
                {
                    if (IsStatic)
                    {
                        myInterpreter.SetStaticFieldValue(myFieldSpecification, mySubstitution, value);
                        return;
                    }

                    myInterpreter.SetFieldValue(myFieldSpecification, mySubstitution, myOwner, value);
                }
            }
        }
    }
}
