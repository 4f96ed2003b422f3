/*
 * Plain data shapes for a message: header fields plus a list of key/value body properties. The
 * extension methods in this namespace search those properties by key.
 */
using System;
using System.Collections.Generic;

namespace Cloud.Common
{
  public class IFOMMessage
  {
    public DateTime CreatedTime { get; set; }

    public string ReTransmittorId { get; set; }

    public string CreatorTypeId { get; set; }

    public string MessageType { get; set; }

    public string SourceTransmitterId { get; set; }

    public int SequenceNumber { get; set; }

    /// <summary>
    /// Key lookups run LINQ over this list, so leaving it null makes them throw.
    /// </summary>
    public List<BodyProperty> BodyProperties { get; set; }
    
  }

  public class BodyProperty
  {
    public string Key { get; set; }

    public string Value { get; set; }
  }

  public class Property
  {
    public string NodeType { get; set; }

    public string PointType { get; set; }

    public string PointFunction { get; set; }
    

  }

}
