/*
 * On start, opens a WebSocket client to a local Echo endpoint, logs open, error and
 * incoming-message events, and sends one text message. Server is a WebSocketSharp behaviour that
 * logs each received message and checks whether its first character is "G".
 */
using System;
using CUDLR;
using UnityEngine;
using WebSocketSharp;
using WebSocketSharp.Server;
using UnityEngine.SceneManagement;


  public class SocketWrapper : MonoBehaviour
  {
      private WebSocketServer wssv;
      private WebSocket ws;
      void Start()
      {
          ws = new WebSocket("ws://127.0.0.1:4649/Echo");
          ws.OnMessage += (sender, e) => 
              Debug.Log("Laputa says: " + e.Data);
          ws.OnOpen +=(sender , e)=> Debug.Log("OPEN");
          ws.OnError +=(sender , e)=> Debug.Log("EROOR");
         
          ws.Connect();
          ws.Send("BALUS");
      }
  }
  
public class Server : WebSocketBehavior
{
	//handle textual messages
	protected override void OnMessage (MessageEventArgs e)
	{
		Debug.Log ("received " + e.Data 
			+ "\n binary: " 
			+ BitConverter.ToString (e.RawData));

		// Substring(0,1) throws if the received text is empty.
		string receivedData = e.Data.Substring (0,1);
		bool generateCoupons = receivedData == "G";



	}
}
