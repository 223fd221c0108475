using System.Collections.Generic;

/// <summary>
/// A storage device and its partitions.
/// </summary>
public class Device
{
    /// <summary>
    /// Gets or sets the device identifier.
    /// </summary>
    public string DeviceId { get; set; }

    /// <summary>
    /// Gets or sets the serial number.
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// Gets or sets the partitions of the device.
    /// </summary>
    public List<Partition> Partitions { get; set; } = new List<Partition>();
}
