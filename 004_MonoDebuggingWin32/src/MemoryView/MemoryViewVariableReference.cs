/*
 * Expands an object in debuggee memory into one child value per field, covering its own type and
 * then each base type. OnGetChildren fills a list through ProcessLayout. At each type level,
 * ProcessLayout asks the process for the field descriptors and matches each one to a metadata
 * field by token to get its name. It builds a child reference at the object's address plus the
 * field offset through MemoryViewReferenceUtils. It then moves to the parent type until the parent
 * id equals EmptyTypeId. The object itself presents only its type name.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend;
using Mono.Debugging.Client;
using Mono.Debugging.Utils;
using DebuggerOptions = Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.Win32.MemoryView
{
  public class MemoryViewVariableReference : MemoryViewBaseReference
  {
    /// <summary>
    /// ProcessLayout stops its base-type walk when a layout's parentID equals this value.
    /// </summary>
    private static readonly COR_TYPEID EmptyTypeId = new COR_TYPEID {token1 = 0, token2 = 0};

    public MemoryViewVariableReference(CorEvaluationContext ctx, CorObjectAdaptor adaptor, 
      COR_TYPEID typeId, COR_TYPE_LAYOUT layout, ulong objectAddress, string name, ICorDebugProcess5 process, 
      IObjectValueSource<CorEvaluationContext> parentSource, ulong objectSize) : 
        base(objectAddress, name, parentSource, ctx, adaptor, process, typeId, layout, objectSize)
    {
    }
    
    protected override ObjectValue[] OnGetChildren(ObjectPath path, int index, int count, CorEvaluationContext context)
    {
      var children = new List<ObjectValue>();
      ProcessLayout(children, TypeId, Layout, Type, path, context);
      return children.ToArray();
    }

    public override string GetPresentationValue() => TypeName;

    public override ObjectValue GetValue(ObjectPath path, DebuggerOptions.IEvaluationOptions options) => 
      ObjectValue.CreateObject(this, ObjectPath.CreatePath(this), TypeName, GetPresentationValue(), ObjectValueFlags.Object, null);

    private void ProcessLayout(List<ObjectValue> children, COR_TYPEID typeId, COR_TYPE_LAYOUT layout, ICorDebugType type, ObjectPath path, CorEvaluationContext context)
    {
      // Runs once per type level, starting at the most derived type; typeId, layout and type are
      // reassigned to the parent at the end.
      while (true)
      {
        var fields = new COR_FIELD[layout.numFields];
        HResultsEx.AssertSucceeded(Process.GetTypeFields(
          typeId, layout.numFields, fields, out var result), "GetTypeFields failed");
        
        // When no type info is found, metaFields is empty, so every child gets a null name.
        var info = MetadataUtil.GetTypeInfoForMetadataType(CorMetadataUtil.GetMetadataType(type, Session));
        var metaFields = info?.GetFields() ?? new JetBrains.Metadata.Reader.API.IMetadataField[]{};

        // Bounded by result, the count GetTypeFields actually filled, not by the array size.
        for (var i = 0; i < result; i++)
        {
          var field = fields[i];
          if (field.fieldType == CorElementType.ELEMENT_TYPE_END)
            continue;
          
          // A failure on one field is logged and skipped, so the remaining fields still appear.
          try
          {
            HResultsEx.AssertSucceeded(Process.GetTypeLayout(field.id, out var cfield), "GetTypeLayout failed");
            
            var metaField = metaFields.FirstOrDefault(f => f.Token.Value == field.token);
            var name = metaField?.Name;
            
            // The child's address is the object's start plus this field's offset; 0 is passed as
            // its object size.
            var refValue = MemoryViewReferenceUtils.GetMemoryViewReference(Address + (ulong) field.offset,
              cfield.type, field.id, cfield, name, parentSource: this, context: context, adaptor: Adaptor, process: Process, 0);

            children.Add(refValue.GetValue(path, context.Options));
          }
          catch (System.Exception ex)
          {
            Adaptor.Logger.Warn(ex, $"Failed to process field of object {TypeName} " +
                         $"(token=({field.id.token1},{field.id.token2}),fieldType={field.fieldType},fieldOffset={field.offset}");
          }
        }

        var parentID = layout.parentID;
        if (parentID.Equals(EmptyTypeId)) // Object doesn't have parent
          break;

        HResultsEx.AssertSucceeded(Process.GetTypeLayout(parentID, out var parentLayout), "GetTypeLayout failed");
        HResultsEx.AssertSucceeded(Process.GetTypeForTypeID(parentID, out var parentType), "GetTypeLayout failed");

        typeId = parentID;
        layout = parentLayout;
        type = parentType;
      }
    }
  }
}
