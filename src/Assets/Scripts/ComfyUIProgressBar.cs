using UnityEngine;
using UnityEngine.UI; // For UI components
using TMPro; // For TextMeshPro
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Shows ComfyUI "progress" messages on the slider and label, listening on a WebSocket opened once
/// at Start.
/// </summary>
public class ComfyUIProgressBar : MonoBehaviour
{
    [Header("UI Elements")]
    public Slider progressBar;
    public TMP_Text progressText;

    [Header("Server Settings")]
    public string serverAddress = "127.0.0.1:8188"; // Replace with your ComfyUI server address
    public string clientId = System.Guid.NewGuid().ToString();

    private ClientWebSocket webSocket;

    [System.Serializable]
    public class ComfyUIMessage
    {
        public string type;
        public ProgressData data;

        [System.Serializable]
        public class ProgressData
        {
            public float progress;
            public float value;
            public float max;
        }
    }


    private async void Start()
    {
        // Initialize UI elements
        progressBar.value = 0;
        progressText.text = "0%";

        // Connect to the WebSocket server
        await ConnectToWebSocket();
    }

    private async Task ConnectToWebSocket()
    {
        webSocket = new ClientWebSocket();
        var uri = new System.Uri($"ws://{serverAddress}/ws?clientId={clientId}");

        try
        {
            await webSocket.ConnectAsync(uri, System.Threading.CancellationToken.None);
            UnityEngine.Debug.Log("WebSocket connected to " + serverAddress);
            // This is not awaited, so the receive loop runs on its own once the connection is
            // open.
            ListenForUpdates();
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("WebSocket connection failed: " + e.Message);
        }
    }

    private async void ListenForUpdates()
    {
        // A message longer than 1024 bytes arrives in several chunks and is rebuilt by the loop
        // until EndOfMessage.
        var buffer = new System.ArraySegment<byte>(new byte[1024]);

        while (webSocket.State == WebSocketState.Open)
        {
            WebSocketReceiveResult result = null;
            var message = new StringBuilder();

            do
            {
                try
                {
                    result = await webSocket.ReceiveAsync(buffer, System.Threading.CancellationToken.None);
                    var messagePart = Encoding.UTF8.GetString(buffer.Array, 0, result.Count);
                    message.Append(messagePart);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("Error while receiving WebSocket message: " + e.Message);
                    // Any receive error ends the listener for good; nothing reconnects.
                    return;
                }
            }
            while (!result.EndOfMessage);

            // Process the received message
            ProcessWebSocketMessage(message.ToString());
        }

        UnityEngine.Debug.LogWarning("WebSocket closed.");
    }

    private void ProcessWebSocketMessage(string message)
    {
        try
        {
            // Deserializing the JSON message
            var comfyMessage = JsonUtility.FromJson<ComfyUIMessage>(message);
            // Messages of any other type are ignored.
            if (comfyMessage.type == "progress" && comfyMessage.data != null)
            {
                // Access progress from the nested data object
                var progressData = comfyMessage.data;
                // value/max wins when max is positive, e.g. 5/20 = 0.25; with max 0 the progress
                // field is used instead, and the result is clamped to 0..1.
                float progress = Mathf.Clamp01(progressData.max > 0 ? progressData.value / progressData.max : progressData.progress);
                progressBar.value = progress;
                // For example, 0.25 becomes "25%".
                progressText.text = $"{Mathf.RoundToInt(progress * 100)}%"; // Update progress text
                UnityEngine.Debug.Log($"Progress: {progress}");
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("Failed to parse WebSocket message: " + e.Message);
        }
    }



    private async void OnApplicationQuit()
    {
        // Close the WebSocket connection when the application quits
        if (webSocket != null && webSocket.State == WebSocketState.Open)
        {
            await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Application quitting", System.Threading.CancellationToken.None);
            webSocket.Dispose();
        }
    }
}
