/*
 * Class attribute that records an integer save version in its public version field.
 */
namespace Managers {
  using System;
  [AttributeUsage(AttributeTargets.Class)]
  public class ManagerSaveVersion : Attribute {
    public int version = 0;
    
    public ManagerSaveVersion(int version) {
      this.version = version;
    }
  }
}
