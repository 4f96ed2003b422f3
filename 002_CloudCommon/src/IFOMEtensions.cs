using Matrix.Common.Db;

namespace Cloud.Common
{
  public static class IFOMEtensions
  {
    /// <summary>
    /// Blank or whitespace-only values count as missing and give defaultValue.
    /// </summary>
    public static string GetPropertyValue(this IFOMMessage message, string key, string defaultValue = null)
    {
      BodyProperty bodyProperty = message.GetBodyProperty(key);
      if (bodyProperty != null && !string.IsNullOrWhiteSpace(bodyProperty.Value))
      {
        return bodyProperty.Value;
      }
      else
        return defaultValue;
    }

    /// <summary>
    /// Has the same behaviour as the overload above with a null default.
    /// </summary>
    public static string GetPropertyValue(this IFOMMessage message, string key)
    {
      BodyProperty bodyProperty = message.GetBodyProperty(key);
      if (bodyProperty != null && !string.IsNullOrWhiteSpace(bodyProperty.Value))
      {
        return bodyProperty.Value;
      }
      else
        return null;
    }    
    
    /// <summary>
    /// Only the five zone kinds are mapped. Every other point type, including detectors and
    /// modules, gives 0.
    /// </summary>
    public static int GetMatrixZonePointTypeId(int ifomZonePointType)
    {
      var result = 0;
      switch ((IFOMPointType)ifomZonePointType)
      {
        case IFOMPointType.GeneralZone:
          result = DeviceType.GeneralZone;
          break;

        case IFOMPointType.SpecialZone:
          result = DeviceType.FunctionZone;
          break;

        case IFOMPointType.ReleasingZone:
          result = DeviceType.ReleasingZone;
          break;

        case IFOMPointType.LogicZone:
          result = DeviceType.LogicZone;
          break;

        case IFOMPointType.TroubleZone:
          result = DeviceType.TroubleZone;
          break;

        default:
          break;

      }

      return result;

    }
    /// <summary>
    /// Used to update status of event for non fir activation events.
    /// </summary>
    /// <param name="ifomEventCode"></param>
    /// <param name="ifomPointFunction"></param>
    /// <returns></returns>
    public static int UpdateStatusForNonFireActivation(int ifomEventCode, int matrixEventCode, int ifomPointFunction)
    {
      int eventCode = matrixEventCode;
      // Only the low byte of the event code is compared, so 0x171 matches just as 0x71 does.
      if ((ifomEventCode & 0xFF) == 0x71 || (ifomEventCode & 0xFF) == 0x72) //for activation or restoral events
      {
        // These functions are checked before IsOutput, so they map to ControlPointOn whatever
        // their high byte is.
        if (ifomPointFunction == 0x1000 || ifomPointFunction == 0x1002)
        {
          eventCode = Matrix.Common.Db.Status.ControlPointOn;
        }
        else if (IsOutput(ifomPointFunction))
        {
          eventCode = Matrix.Common.Db.Status.ControlPointOn;
        }
        else if (ifomPointFunction == 0x55 || ifomPointFunction == 0x51)
        {
          eventCode = Matrix.Common.Db.Status.AddressableInputOn;
        }
        else if (!IsOutput(ifomPointFunction))
        {
          eventCode = Matrix.Common.Db.Status.PointActive;
        }
      }
      return eventCode;
    }

    /// <summary>
    /// Function to check whether the point is output or not
    /// </summary>
    /// <param name="ifomPointFunction"></param>
    /// <returns></returns>
    public static bool IsOutput(int ifomPointFunction)
    {
      // The high byte of the low 16 bits decides the result. For example, 0x0A05 gives 0x0A, which
      // is true, and 0x0B05 gives false.
      if (0x0A == ((ifomPointFunction & 0xFF00) >> 8))
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Updates to ToTest event codes.
    /// ToTest Events - 
    /// Alarm Silence- 170
    /// Retransmit Silence - 181
    /// System Reset - 180         
    /// Hushed - 143 
    /// TroubleSilence - 140
    /// SignalSilence - 141
    /// </summary>
    /// <param name="matrixEventCode"></param>
    /// <returns></returns>
    public static int UpdateToTestEvent(int matrixEventCode)
    {
      // The code is returned unchanged.
      return matrixEventCode;
    }
    /// <summary>
    /// This method is used to get system trouble point address to be appended to the created events.
    /// </summary>
    /// <param name="eventTroubleStatus"></param>
    /// <param name="moduleType"></param>
    /// <param name="moduleAddress"></param>
    /// <param name="pointType"></param>
    /// <param name="systemTroublePointAddress"></param>
    /// <returns></returns>
    public static string GetSystemTroublePointAddress(int eventTroubleStatus, int moduleType, string moduleAddress, int pointType, string systemTroublePointAddress)
    {
      // Example: status 4, module type 1, module "7", point type 2 and address "15" give
      // "T4P0100702015". Padding never truncates, so longer parts widen the string. A null
      // moduleAddress or systemTroublePointAddress throws.
      return $"T{eventTroubleStatus}P{moduleType.ToString().PadLeft(2, '0')}{moduleAddress.PadLeft(3, '0')}{pointType.ToString().PadLeft(2, '0')}{systemTroublePointAddress.PadLeft(3, '0')}";
    }

    /// <summary>
    /// Shared by both timestamp parsers in IFOM. Changing it at runtime affects every later parse.
    /// </summary>
    public static string DateFormat { get; set; } = "MM/dd/yyyy HH:mm:ss";
  }
}
