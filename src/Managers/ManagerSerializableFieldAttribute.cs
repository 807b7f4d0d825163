/*
 * Field and property attribute that matches ManagerLoadableField but reports Manager as its base
 * type name.
 */
namespace Managers {
  using System;
  [AttributeUsage(AttributeTargets.Field|AttributeTargets.Property)]
  public class ManagerSerializableFieldAttribute : ManagerAttribute {
    
    /// <summary>
    /// When no function name is given, null reaches the base.
    /// </summary>
    public ManagerSerializableFieldAttribute(string validateCollectionEntriesFunction=null):base(validateCollectionEntriesFunction,false) {
    }
    public override string BaseTypeInteface() {
      return "Manager";
    }
  }
}
