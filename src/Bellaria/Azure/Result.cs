using System;

namespace Bellaria.Azure {
  /// <summary>
  /// A class that formats return values from remote or (any other) service calls and holds errors.
  /// </summary>
  /// <typeparam name="T">Generic data type for each services.</typeparam>
  public class Result<T> {
    /// <summary>
    /// Generic constructor.
    /// </summary>
    public Result() { }

    /// <summary>
    /// Overridden constructor that takes in a value.
    /// </summary>
    public Result(T data) {
      // Error stays null here, so Success is true even when data itself is null or a default
      // value.
      this.Data = data;
    }

    /// <summary>
    /// Overridden constructor that takes in an error message.
    /// </summary>
    public Result(string errorMessage) {
      // On every error path Data keeps its default value, so callers should check Success before
      // reading Data.
      this.Error = new Error(errorMessage);
    }

    /// <summary>
    /// Overridden constructor that takes in an error message and an exception.
    /// </summary>
    public Result(string errorMessage, Exception exception) {
      this.Error = new Error(errorMessage, exception);
    }

    /// <summary>
    /// Overridden constructor that takes in an exception.
    /// </summary>
    public Result(Exception exception) {
      this.Error = new Error(exception);
    }

    /// <summary>
    /// The generic member data.
    /// </summary>
    public T Data { get; set; }
    /// <summary>
    /// The member that returns the error.
    /// </summary>
    public Error Error { get; set; }
    /// <summary>
    /// The member that determines if the call was unsuccessful or not.
    /// </summary>
    public bool Success { get { return this.Error != null ? false : true; } }
  }

  /// <summary>
  /// A class that formats results from popups and holds data.
  /// </summary>
  public class PopupResult<T> {
    /// <summary>
    /// Overridden constructor that takes in data and sets the return state.
    /// </summary>
    public PopupResult(T data, bool result) {
      // Ok is set only here and has a private setter, so the popup's outcome is fixed at
      // construction while Data stays writable.
      this.Data = data;
      this.Ok = result;
    }
    /// <summary>
    /// The data of the popup result.
    /// </summary>
    public T Data { get; set; }
    /// <summary>
    /// The return state of the popup.
    /// </summary>
    public bool Ok { get; private set; }
  }
}
