/*
 * Callback contract through which connection changes and incoming server messages reach
 * implementers.
 */
using UnityEngine;
using UnityEngine.UI;
using LS2ServerLib;
using Newtonsoft.Json;

namespace LS2Client
{
  public interface IServerListener
  {
    void OnConnected();
    void OnConnectionLost();
    void OnMessage(Message msg);
  };
}
