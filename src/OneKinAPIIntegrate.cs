/*
 * Two async calls to the 1kin service. GetCollectibles sends a bodiless POST and buffers the
 * reply. It returns null on a failed request or a missing handler, and otherwise the JSON array
 * deserialized into OneKinCollectible objects. ClaimCompleted posts a claim as JSON with an API
 * key header and returns "200" on success, or the status code's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

public static class OneKinAPIIntegrate
{
    private static readonly string GET_COLLECTIBLES = "https://testapi.example/1kin/myCollectibles";
    private static readonly string apiUrl = "https://api.1kin.io/v1/clients/claimCompleted";
    private static readonly string apiKey = "YOUR_ONEKIN_API_KEY";

    public static async Task<List<OneKinCollectible>> GetCollectibles()
    {
        using var webRequest = new UnityWebRequest(GET_COLLECTIBLES, "POST");
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();

        if(webRequest.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"OneKinAPIIntegrate :: GetCollectibles() failed due to {webRequest.error} {webRequest.result}");
            return null;
        }

        if(webRequest.downloadHandler == null)
        {
            Debug.LogError("Download Handler is null! Failed to get collectibles");
            return null;
        }

        var response = JsonConvert.DeserializeObject<List<OneKinCollectible>>(webRequest.downloadHandler.text);


        // The count check keeps an empty array from failing on index 0.
        if(response.Count > 0)
            Debug.LogError(response[0].claimCode);
        
        return response;       


    }

    public async static Task<string> ClaimCompleted(string collectibleUID, string claimCode)
    {
        HttpClient client = new HttpClient();
        // The anonymous object's property names become the JSON keys, and details serializes as an
        // empty object {}.
        var json = JsonConvert.SerializeObject(new { claimCode = claimCode, collectibleId = collectibleUID, details = new {}, advGameGAMEUID = "YOUR_GAME_UID" });
        var httpRequestMessage = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(apiUrl),
            Headers =
            {
                { "onekin-api-key", apiKey },
            },
            Content = new StringContent(json, Encoding.UTF8, "application/json"),
        };

        using (var response = await client.SendAsync(httpRequestMessage))
        {
            if (response.IsSuccessStatusCode)
            {
                // This cannot throw here, since the status was just checked as successful.
                response.EnsureSuccessStatusCode();
                return "200";
            }
            else
            {
                // The enum name is returned, so a 404 reply yields "NotFound".
                var reason = response.StatusCode.ToString();
                return reason;
            }
        }
    }
}

/// <summary>
/// Newtonsoft fills these fields by matching JSON keys to field names. Because details is an
/// object, it accepts any JSON shape.
/// </summary>
public class OneKinCollectible
{
    public string collectibleId;
    public string gameUserId;
    public string claimCode;
    public System.Object details;
}
