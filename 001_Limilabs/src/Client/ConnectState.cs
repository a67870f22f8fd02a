/*
 * Holds one connection setting: whether the connection uses SSL.
 */
namespace Limilabs.Client {

    class ConnectState {
        public bool UseSSL { get; set; }
    }
}
