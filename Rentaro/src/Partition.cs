/// <summary>
/// A partition of a storage device.
/// </summary>
public class Partition
{
    /// <summary>
    /// Gets or sets the drive letter.
    /// </summary>
    public string Letter { get; set; }

    /// <summary>
    /// Gets or sets the partition name.
    /// </summary>
    public string PartitionName { get; set; }
}
