/*
 * Converts between UTF-8 JSON byte arrays and request objects, and stores a pair of Citrix launch
 * settings in the temp folder as Base64 text of AES-encrypted data. Deserialize is the entry point
 * for incoming messages: it reads the bytes as a generic JsonRequest and checks its message format
 * against a registry value. It then maps the action and application-type strings to enums and
 * parses the same bytes again as the matching concrete request type. LoadCitrixData reverses
 * SaveCitrixData step by step, so both must keep the same file names, key bytes and encoding
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using BrataNo.Core.Common.Crypto;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace Utilities.Json
{
    /// <summary>
    /// Every member is static and the class holds no state besides the key constant. Its name
    /// matches Newtonsoft's serializer class, which is why that one is always written fully
    /// qualified here.
    /// </summary>
    public class JsonSerializer
    {
        /// <summary>
        /// Save and Load both pass the UTF-8 bytes of this constant to AesCrypto, so the value used
        /// when reading must match the one used when the files were written.
        /// </summary>
        private const string SeedPassword = "<seed-password>";

        /// <summary>
        /// Reverses SaveCitrixData for each file: text, then Base64 decode, then AesDecrypt, then
        /// UTF-8 string. The first file is parsed as a string-to-string JSON dictionary. The second
        /// is returned as plain text through the out parameter. A missing file, bad Base64 or a
        /// decryption failure throws to the caller, because nothing is caught here.
        /// </summary>
        public static Dictionary<string, string> LoadCitrixData(out string selfServiceLauncher)
        {
            var temp = Path.GetTempPath();
            // GetTempPath ends with a directory separator, so plain concatenation gives a full
            // file path; the name must match the one SaveCitrixData writes.
            var citrixCommandLaunchLines = File.ReadAllText(temp + "s2citixdata");
            var encrypted = Convert.FromBase64String(citrixCommandLaunchLines);
            var decrypted = AesCrypto.AesDecrypt(encrypted, Encoding.UTF8.GetBytes(SeedPassword));
            // The same variable is reused: it held the Base64 file text and now holds the
            // decrypted JSON.
            citrixCommandLaunchLines = Encoding.UTF8.GetString(decrypted);
            var launchLines = JsonConvert.DeserializeObject<Dictionary<string, string>>(citrixCommandLaunchLines);
            selfServiceLauncher = File.ReadAllText(temp + "s2citrixlauncher");
            var encryptedLauncher = Convert.FromBase64String(selfServiceLauncher);
            var decryptedLauncher = AesCrypto.AesDecrypt(encryptedLauncher, Encoding.UTF8.GetBytes(SeedPassword));
            selfServiceLauncher = Encoding.UTF8.GetString(decryptedLauncher);
            return launchLines;
        }

        /// <summary>
        /// Each value is UTF-8 encoded, encrypted with the constant's bytes and written as Base64
        /// text to its own temp file, replacing any earlier file. The dictionary is serialised to
        /// JSON first; the launcher string is stored as is.
        /// </summary>
        public static void SaveCitrixData(Dictionary<string, string> citrixCommandLaunchLines,
            string selfServiceLauncher)
        {
            var temp = Path.GetTempPath();
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(citrixCommandLaunchLines));
            var encrypted = AesCrypto.AesEncrypt(data, Encoding.UTF8.GetBytes(SeedPassword));
            var encryptedString = Convert.ToBase64String(encrypted);
            File.WriteAllText(temp + "s2citixdata", encryptedString);
            var launcherData = Encoding.UTF8.GetBytes(selfServiceLauncher);
            var encryptedLauncher = AesCrypto.AesEncrypt(launcherData, Encoding.UTF8.GetBytes(SeedPassword));
            var encryptedStringLauncher = Convert.ToBase64String(encryptedLauncher);
            File.WriteAllText(temp + "s2citrixlauncher", encryptedStringLauncher);
        }

        /// <summary>
        /// Returns null instead of throwing on any failure, such as malformed JSON, a missing
        /// RequestBody or a message format that differs from the registry value. Each successful
        /// path reads the bytes twice: once as JsonRequest for routing, then again as the concrete
        /// type. The concrete class must therefore accept the same JSON.
        /// </summary>
        public static JsonIncomingRequest Deserialize(byte[] message)
        {
            try
            {
                var incomingRequest = DeserializeRequest(message);
                // DeserializeRequest already produces a JsonRequest through an as-cast. If it
                // returns null, the next line throws, and the catch turns that into null.
                var jsonRequest = (JsonRequest)incomingRequest;
                if (MessageFormatValid(jsonRequest.RequestBody.MessageFormat))
                {
                    var requestType = GetRequestType(jsonRequest.RequestBody.Action);
                    if (requestType == JsonRequestType.Launch ||
                        requestType == JsonRequestType.MultiLaunch)
                    {
                        var launchRequestType = GetLaunchRequestType(jsonRequest.RequestBody.ApplicationType);
                        // All three local variants parse to JsonLocalLaunchRequest.
                        // LocalApplicationLauncher later tells them apart again by the same
                        // ApplicationType string.
                        if (launchRequestType == JsonLaunchRequestType.LocalLaunch ||
                            launchRequestType == JsonLaunchRequestType.LocalAppPathLaunch ||
                            launchRequestType == JsonLaunchRequestType.LocalInstallerKeyLaunch)

                        {
                            return DeserializeLocalLaunchRequest(message);
                        }
                        if (launchRequestType == JsonLaunchRequestType.CitrixLaunch)
                        {
                            return DeserializeCitrixLaunchRequest(message);
                        }
                        if (launchRequestType == JsonLaunchRequestType.SccmLaunch)
                        {
                            return DeserializeSccmLaunchRequest(message);
                        }
                        else if (launchRequestType == JsonLaunchRequestType.ProtocolLaunch)
                        {
                            return DeserializeResponse<JsonProtocolLaunchRequest>(message);
                        }
                        else if (launchRequestType == JsonLaunchRequestType.ParallelsRdpLaunch)
                        {
                            return DeserializeResponse<JsonParallelsRdpLaunchRequest>(message);
                        }
                        else
                        {
                            // Application types that match no known constant arrive here as
                            // Unknown and are parsed as JsonVirtualLaunchRequest.
                            return DeserializeLaunchRequest(message);
                        }
                    }
                    // GetRequestType maps every unrecognised action to Validate, so with a valid
                    // format one of these branches always returns. The final null is reached only
                    // on a format mismatch or after an exception.
                    if (requestType == JsonRequestType.Validate)
                    {
                        return DeserializeValidateRequest(message);
                    }
                    if (requestType == JsonRequestType.RetrieveMessages)
                    {
                        return DeserializeResponse<JsonRetrieveMessageRequest>(message);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The generic parser used for protocol, Parallels RDP and retrieve-message requests. Only
        /// JsonSerializationException becomes null; reader errors from malformed JSON are a
        /// separate Newtonsoft exception type and propagate. Empty input, or a result of another
        /// type, gives null through the as-cast.
        /// </summary>
        public static T DeserializeResponse<T>(byte[] data) where T : class
        {
            try
            {
                using (var stream = new MemoryStream(data))
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    return Newtonsoft.Json.JsonSerializer.Create().Deserialize(sr, typeof(T)) as T;
                }
            }
            catch (JsonSerializationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Produces UTF-8 JSON with no byte-order mark. The compiler picks the JsonVersionRequest
        /// overload instead only when the argument's static type is JsonVersionRequest.
        /// </summary>
        public static byte[] Serialize(object request)
        {
            var serializeObject = JsonConvert.SerializeObject(request);
            return Encoding.UTF8.GetBytes(serializeObject);
        }

        /// <summary>
        /// Writing through a StreamWriter with Encoding.UTF8 puts a byte-order mark before the
        /// JSON. The result therefore starts with three bytes that the object overload does not
        /// produce.
        /// </summary>
        public static byte[] Serialize(JsonVersionRequest request)
        {
            using (var stream = new MemoryStream())
            {
                using (var sr = new StreamWriter(stream, Encoding.UTF8))
                {
                    Newtonsoft.Json.JsonSerializer.Create().Serialize(sr, request);
                }
                // The writer's using block has to end before this line: disposing the writer
                // flushes its buffered text into the stream, and ToArray still works on a closed
                // MemoryStream.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads only the shared JsonRequest shape that Deserialize needs for routing. The
        /// StreamReader detects and skips a leading byte-order mark, and unlike DeserializeResponse
        /// this method catches nothing.
        /// </summary>
        public static JsonIncomingRequest DeserializeRequest(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonSerializer.Create().Deserialize(sr, typeof(JsonRequest)) as JsonRequest;
            }
        }

        /// <summary>
        /// This reader and the typed readers after it follow the same pattern and let every
        /// exception through; Deserialize calls them inside its try block.
        /// </summary>
        public static JsonValidateRequest DeserializeValidateRequest(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonSerializer.Create()
                    .Deserialize(sr, typeof(JsonValidateRequest)) as JsonValidateRequest;
            }
        }

        /// <summary>
        /// Used as the fallback for launch requests whose ApplicationType is unknown.
        /// </summary>
        public static JsonVirtualLaunchRequest DeserializeLaunchRequest(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonSerializer.Create()
                    .Deserialize(sr, typeof(JsonVirtualLaunchRequest)) as JsonVirtualLaunchRequest;
            }
        }

        public static JsonLocalLaunchRequest DeserializeLocalLaunchRequest(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonSerializer.Create()
                    .Deserialize(sr, typeof(JsonLocalLaunchRequest)) as JsonLocalLaunchRequest;
            }
        }

        public static JsonSccmLaunchRequest DeserializeSccmLaunchRequest(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonSerializer.Create().Deserialize(sr, typeof(JsonSccmLaunchRequest)) as JsonSccmLaunchRequest;
            }
        }

        public static JsonCitrixLaunchRequest DeserializeCitrixLaunchRequest(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var sr = new StreamReader(stream, Encoding.UTF8))
            {
                return Newtonsoft.Json.JsonSerializer.Create()
                    .Deserialize(sr, typeof(JsonCitrixLaunchRequest)) as JsonCitrixLaunchRequest;
            }
        }

        /// <summary>
        /// Checks the constants in order and returns the first match; any other action value is
        /// treated as Validate.
        /// </summary>
        private static JsonRequestType GetRequestType(string request)
        {
            if (JsonRequestTypes.MultilaunchRequest.Equals(request))
            {
                return JsonRequestType.MultiLaunch;
            }

            if (JsonRequestTypes.LaunchRequest.Equals(request))
            {
                return JsonRequestType.Launch;
            }

            if (JsonRequestTypes.RetrieveMessage.Equals(request))
            {
                return JsonRequestType.RetrieveMessages;
            }

            return JsonRequestType.Validate;
        }

        /// <summary>
        /// Unmatched values give Unknown, which Deserialize routes to the virtual launch parser.
        /// </summary>
        private static JsonLaunchRequestType GetLaunchRequestType(string request)
        {
            if (JsonLaunchRequestTypes.CitrixLaunch.Equals(request))
            {
                return JsonLaunchRequestType.CitrixLaunch;
            }

            if (JsonLaunchRequestTypes.LocalLaunch.Equals(request))
            {
                return JsonLaunchRequestType.LocalLaunch;
            }

            if (JsonLaunchRequestTypes.LocalLaunchAppPath.Equals(request))
            {
                return JsonLaunchRequestType.LocalAppPathLaunch;
            }

            if (JsonLaunchRequestTypes.LocalLaunchInstallerKey.Equals(request))
            {
                return JsonLaunchRequestType.LocalInstallerKeyLaunch;
            }

            if (JsonLaunchRequestTypes.SccmLaunch.Equals(request))
            {
                return JsonLaunchRequestType.SccmLaunch;
            }

            if (JsonLaunchRequestTypes.ProtocolLaunch.Equals(request))
            {
                return JsonLaunchRequestType.ProtocolLaunch;
            }

            if (JsonLaunchRequestTypes.ParallelsRdpLaunch.Equals(request))
            {
                return JsonLaunchRequestType.ParallelsRdpLaunch;
            }

            return JsonLaunchRequestType.Unknown;
        }

        /// <summary>
        /// Reads the expected format from the registry on every call. Both strings must be
        /// non-empty and equal under string.Equals, which is ordinal and case-sensitive, so "json"
        /// and "JSON" differ. If the registry value is empty or missing, every message is rejected.
        /// </summary>
        private static bool MessageFormatValid(string messageFormat)
        {
            var format = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot,
                RegistryConstants.MessageFormat);
            if (!string.IsNullOrEmpty(format) && !string.IsNullOrEmpty(messageFormat) &&
                format.Equals(messageFormat))
            {
                return true;
            }
            return false;
        }
    }
}
