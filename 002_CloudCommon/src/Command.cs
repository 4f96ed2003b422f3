/*
 * Builds a command view of an incoming message by finding the body properties named CommandName,
 * Parameters and Payload, then turning the last two from JSON text into string-to-string
 * dictionaries. The lookup ignores case and takes the first matching property. The nested static
 * classes hold the parameter names and command type strings that callers compare against
 * CommandName and look up in Parameters.
 */
using Matrix.Common.Db;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cloud.Common
{
  public class Command
  {
    public string CommandName { get; set; }

    public Dictionary<string, string> Parameters { get; set; }

    public Dictionary<string, string> Payload { get; set; }

    private readonly string CommandNameKey = "CommandName";

    private readonly string ParameterKey = "Parameters";

    private readonly string PayloadKey = "Payload";

    /// <summary>
    /// CommandName, Parameters and Payload stay null when their property is absent. Parameters and
    /// Payload also stay null when the value is empty. Malformed JSON throws out of the
    /// constructor, and a null BodyProperties list throws inside the LINQ lookup.
    /// </summary>
    public Command(IFOMMessage message)
    {
      List<BodyProperty> bodyProperties = message.BodyProperties;
      var commandProperty = GetBodyProperty(bodyProperties, CommandNameKey);
      if (commandProperty != null)
      {
        this.CommandName = commandProperty.Value;
      }

      var parameterProperty = GetBodyProperty(bodyProperties, ParameterKey);
      if(parameterProperty != null && !string.IsNullOrEmpty(parameterProperty.Value))
      {
        Parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(parameterProperty.Value);
      }

      var payloadProperty = GetBodyProperty(bodyProperties, PayloadKey);
      if (payloadProperty != null && !string.IsNullOrEmpty(payloadProperty.Value))
      {
        Payload = JsonConvert.DeserializeObject<Dictionary<string, string>>(payloadProperty.Value);
      }
    }

    /// <summary>
    /// Where plus FirstOrDefault means a duplicated key resolves to its first occurrence. The
    /// ordinal ignore-case match lets "parameters" find "Parameters". A property with a null Key
    /// throws here.
    /// </summary>
    private BodyProperty GetBodyProperty(List<BodyProperty> bodyProperties, string key) => bodyProperties.Where(prop => prop.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

    public static class Parameter
    {
      public static readonly string ClientKey = "ClientKey";
      public static readonly string ProfileId = "ProfileId";
    }

    public static class Type
    {
      public static readonly string RegisterClient = "RegisterClient";
      public static readonly string ActiveEvents = "ActiveEvents";
      /// <summary>
      /// The stored text "EventAck" differs from the member name, so comparisons must use the
      /// field's value.
      /// </summary>
      public static readonly string EventAcknowledgement = "EventAck";
      public static readonly string DeRegisterClient = "DeRegisterClient";
    }
  }
}
