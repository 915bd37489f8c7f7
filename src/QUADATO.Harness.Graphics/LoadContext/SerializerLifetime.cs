/*
 * Five lifetime choices for a serializer, from None to OnRequest.
 */
namespace QUADATO.Harness.Graphics.LoadContext
{
    public enum SerializerLifetime
    {
        None,
        NextUpdate,
        Control,
        Custom,
        OnRequest
    }
}
