/*
 * Declares a contract for types that write themselves into a JSONBuilder supplied by the caller.
 */
using JSON = ServerSDK.JSON;

namespace ServerSDK {
    public interface IJSONBuildable {
        void BuildJSON(JSON.JSONBuilder builder);
    }
}
