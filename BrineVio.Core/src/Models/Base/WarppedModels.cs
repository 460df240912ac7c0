/*
 * Puts a reference or a value into a mutable holder so several owners can share and update one
 * value, and converts back to the bare type implicitly.
 */
namespace BrineVio.Core.Models.Base
{
  public sealed class RefWrapper<T> where T : class
  {
    public T Value { get; set; }
    public RefWrapper(T value)
    {
      Value = value;
    }

    public static implicit operator T(RefWrapper<T> wrapper)
    {
      if (wrapper == null)
      {
        return null;
      }
      return wrapper.Value;
    }
  }

  public sealed class ValueWrapper<T> where T : struct
  {
    public T Value { get; set; }
    public ValueWrapper(T value)
    {
      Value = value;
    }

    /// <summary>
    /// A null wrapper converts to default(T), such as 0 for int, instead of throwing, just as a
    /// null RefWrapper converts to null.
    /// </summary>
    public static implicit operator T(ValueWrapper<T> wrapper)
    {
      if (wrapper == null)
      {
        return default(T);
      }
      return wrapper.Value;
    }
  }
}
