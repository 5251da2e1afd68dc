/*
 * Resolves a variable by name to an untyped object.
 */
namespace BELRIDOR.FoundationLibrary
{
  public interface IVariableSource
  {
    object LookupVariable(string name);
  }
}
