namespace Lanlavik.ServiceModel.Security
{
    /// <summary>A header that an authentication provider adds to outgoing calls: name, namespace key and value.</summary>
    public class CustomHeader
    {
        public string Name { get; set; }

        public string HeaderKey { get; set; }

        public string HeaderValue { get; set; }
    }
}
