/*
 * Field and property attribute that passes an optional collection-entry validation function name,
 * plus false, to the ManagerAttribute base.
 */
namespace Managers {
  using System;
  [AttributeUsage(AttributeTargets.Field|AttributeTargets.Property)]
  public class ManagerLoadableField : ManagerAttribute {
    
    public ManagerLoadableField(string validateCollectionEntriesFunction=null):base(validateCollectionEntriesFunction,false) {
    }
    public override string BaseTypeInteface() {
      // Reports SerializableManager as the base type name.
      return "SerializableManager";
    }
  }
}
