/*
 * Wraps a message and the gateway it came through, and exposes the message's named body properties
 * as typed, read-only values. Apart from NetworkId, each property reads the message again on every
 * access through GetPropertyValue, which returns the given default when the key is missing or its
 * value is whitespace. The integer properties parse with Convert.ToInt32, so a missing value gives
 * 0 and a non-numeric value throws FormatException. The two timestamps are parsed with the shared
 * IFOMEtensions.DateFormat pattern.
 */
using Matrix.Common.Db;
using Matrix.Workstation;
using System;
using System.Globalization;

namespace Cloud.Common
{
  public class IFOM
  {
    public IFOM(IFOMMessage message, IGateway gateway)
    {
      IFOMMessage = message;
      Gateway = gateway;
      // NetworkId is captured once here, so later changes to the gateway's network address are not
      // reflected. A null gateway throws at this point.
      NetworkId = gateway.Network.Address;
    }

    public IFOMMessage IFOMMessage { get; }

    public int NetworkId { get; }

    public string EventId => this.IFOMMessage.GetPropertyValue("eventId", string.Empty);

    public IGateway Gateway { get; }

    /// <summary>
    /// Comes from the message header, not from a body property.
    /// </summary>
    public string GatewyGuid => this.IFOMMessage.SourceTransmitterId;

    /// <summary>
    /// Example: a nodeAddress of "12" gives 12, a missing or blank one gives 0, and "A1" throws
    /// FormatException.
    /// </summary>
    public int NodeAddress => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("nodeAddress", "0"));

    public int NodeType => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("nodeType", "0"));

    public string ModuleAddress => this.IFOMMessage.GetPropertyValue("moduleAddress", string.Empty);

    public int ModuleType => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("moduleType", "0"));

    public string PointAddress => this.IFOMMessage.GetPropertyValue("pointAddress", string.Empty);

    public int PointType => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("pointType", "0"));

    public int PointFunction => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("pointFunction", "0"));

    public int EventCode => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("eventCode", "0"));

    public string PointLabelEncoding => this.IFOMMessage.GetPropertyValue("PointLabelEncoding", string.Empty);

    public string PointLabelLength => this.IFOMMessage.GetPropertyValue("PointLabelLength", string.Empty);

    public string PointLabelPayload => this.IFOMMessage.GetPropertyValue("PointLabelPayload", string.Empty);

    public DateTime GatewayTimestamp
    {
      get
      {
        DateTime result;
        // When the property is missing, the default is the current local time formatted with
        // DateFormat, so the result is now, truncated to whole seconds. When the value does not
        // match DateFormat exactly, TryParseExact fails and its ignored out value,
        // DateTime.MinValue, is returned.
        DateTime.TryParseExact(this.IFOMMessage.GetPropertyValue("GatewayTimestamp", DateTime.Now.ToString(IFOMEtensions.DateFormat, CultureInfo.InvariantCulture)), IFOMEtensions.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        return result;
      }
    }

    public DateTime PanelTimestamp
    {
      get
      {
        DateTime result;
        // Follows the same missing-value and parse-failure rules as GatewayTimestamp.
        DateTime.TryParseExact(this.IFOMMessage.GetPropertyValue("PanelTimestamp", DateTime.Now.ToString(IFOMEtensions.DateFormat, CultureInfo.InvariantCulture)), IFOMEtensions.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        return result;
      }
    }

    public int StaleEventFlag => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("StaleEventFlag", "0"));

    public string EventZone => this.IFOMMessage.GetPropertyValue("EventZone", string.Empty);

    public int EventState => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("EventState", "0"));

    public int EventStatus => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("EventStatus", "0"));

    public int EventTroubleStatus => Convert.ToInt32(this.IFOMMessage.GetPropertyValue("EventTroubleStatus", "0"));
  }
}
