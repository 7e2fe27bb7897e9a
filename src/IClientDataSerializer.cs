/*
 * Interface for objects whose client data can be captured, restored once the host object exists,
 * and identified by a tag string.
 */
using System.Linq;

public interface IClientDataSerializer
{
    /// <summary>
    /// Get the structure from individual object
    /// </summary>
    object SerializeClientData();

    /// <summary>
    /// Deserialize. Be careful that this will be called after 
    /// the host object get instantiated.
    /// </summary>
    void DeserializeClientData();

    /// <summary>
    /// Get a name for this object implmenting
    /// this interface
    /// </summary>
    string ClientDataTag();
}
