/*
 * Extension helpers that decide whether a message is a command, wrap it in Command, and read
 * single values from it. Body property lookup ignores case and returns the first match or null.
 */
using System;
using System.Linq;
using Matrix.Common.Db;

namespace Cloud.Common
{
  public static class IFOMUtility
  {
    public static bool IsCommand(this IFOMMessage message)
    {
      // A null MessageType throws. The case-insensitive compare also accepts "command".
      return message.MessageType.Equals(MessageType.Command, StringComparison.OrdinalIgnoreCase);
    }

    public static Command GetCommand(this IFOMMessage message)
    {
      // Returns null for non-command messages, so callers must check before use.
      if (IsCommand(message))
      {
        return new Command(message);
      }
      return null;
    }

    /// <summary>
    /// Returns null when there are no parameters or the name is absent. The JSON-built dictionary
    /// uses the default comparer, so names match case-sensitively.
    /// </summary>
    public static string GetParameter(this Command command, string parameterName)
    {
      if (command.Parameters != null && command.Parameters.ContainsKey(parameterName))
        return command.Parameters[parameterName];
      return null;
    }

    /// <summary>
    /// Returns the raw value, including empty or whitespace strings, with no default applied.
    /// </summary>
    public static string GetNodeAddress(this IFOMMessage message)
    {
      var nodeProperty = message.GetBodyProperty("nodeAddress");

      return nodeProperty != null ? nodeProperty.Value : null;
    }

    public static string GetPointAddress(this IFOMMessage message)
    {
      var pointProperty = message.GetBodyProperty("pointAddress");
      return pointProperty != null ? pointProperty.Value : null;
    }

    public static BodyProperty GetBodyProperty(this IFOMMessage message, string key) => message.BodyProperties.Where(prop => prop.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
  }

  public class MessageType
  {
    public MessageType()
    {
    }

    public static readonly string Command = "Command";
    
  }
}
