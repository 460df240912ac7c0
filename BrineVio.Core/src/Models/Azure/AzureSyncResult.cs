/*
 * Carries the outcome of a sync step: either success with no message, or failure with a required
 * error text.
 */
using System;

namespace BrineVio.Core.Models.Azure
{

  public class AzureSyncResult
  {
    public bool IsSuccess { get; }
    public string Error { get; }

    /// <summary>
    /// Enforces that pairing: true with a non-null error throws, and so does false with a null
    /// error.
    /// </summary>
    public AzureSyncResult(bool success, string error)
    {
      if (success)
      {
        if (error != null)
        {
          throw new ArgumentException("Must be null if success if true", nameof(error));
        }
        IsSuccess = true;
        Error = null;
      }
      else
      {
        IsSuccess = false;
        Error = error ?? throw new ArgumentNullException(nameof(error));
      }
    }

    /// <summary>
    /// Builds a new instance on every read rather than returning a shared one.
    /// </summary>
    public static AzureSyncResult Success { get => new AzureSyncResult(true, null); }
    public static AzureSyncResult Failed(string error)
    {
      return new AzureSyncResult(false, error);
    }
  }

}
