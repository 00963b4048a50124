/*
 * Keeps a WCF channel to a local state service over WSHttpBinding without security, pushes state
 * changes through it, and polls its health on a 5-second timer. CreateChannel replaces the
 * binding, endpoint, factory and client together; it runs on construction, whenever the client is
 * null, and after a communication failure. CheckStatus only records health in a flag.
 * SetAlexaState calls the service directly, so its failures reach the caller.
 */
using Alexa.Extensions;
using NssAlexaStateHandler.AlexaStateService;
using System;
using System.ServiceModel;

using System.Threading.Tasks;
using System.Timers;

namespace NssAlexaStateHandler
{
  public class AlexaStateManager
  {
    #region Fields
    private const string ALEXA_STATE_SERVICE_URI = "http://localhost:43563/NssService/service/AlexaState";
    private WSHttpBinding _alexaStateBinding;
    private EndpointAddress _alexaStateEndpoint;
    private ChannelFactory<IAlexaStateServiceContract> _channelFactory;
    private IAlexaStateServiceContract _client;

    private const int STATE_CHECK_INTERVAL = 5000; // Set monitor timer to 5secs.

    private Timer _timer;

    private bool isConnectionHealthy;
    #endregion Fields

    #region Ctors
    public AlexaStateManager()
    {
      CreateChannel();
      SetTimer();
    }
    #endregion Ctors

    #region Methods

    private void SetTimer()
    {
      _timer = new Timer { Interval = STATE_CHECK_INTERVAL };
      _timer.Elapsed += this.MonitorTimer_Tick;
      _timer.Start();
    }

    private void MonitorTimer_Tick(object sender, ElapsedEventArgs e)
    {
      // Running the check on a pool thread keeps slow service calls off the timer thread.
      Task.Run(() => { CheckStatus(); }).ConfigureAwait(false);
    }

    public void CheckStatus()
    {
      try
      {
        if (_client == null)
        {
          CreateChannel();
        }

        isConnectionHealthy = _client.CheckConnectionHealth();
      }
      catch (CommunicationException e)
      {
        isConnectionHealthy = false;
        // Abort drops the failed factory without a graceful close before a fresh channel replaces
        // it.
        _channelFactory.Abort();
        CreateChannel();
      }
      catch (Exception e)
      {
        // Other failures only mark the link unhealthy and keep the current channel.
        isConnectionHealthy = false;
      }
    }

    public void SetAlexaState(AlexaState newState)
    {
      if (_client == null)
      {
        CreateChannel();
      }

      _client.SetAlexaState(newState);
      _client.CheckConnectionHealth();
    }

    public void CloseConnection()
    {
      _timer.Dispose();
      if (_client != null)
      {
        ((ICommunicationObject)_client).Close();
        _channelFactory.Close();
      }
    }

    private void CreateChannel()
    {
      _alexaStateBinding = new WSHttpBinding(SecurityMode.None);
      _alexaStateEndpoint = new EndpointAddress(ALEXA_STATE_SERVICE_URI);
      _channelFactory = new ChannelFactory<IAlexaStateServiceContract>(_alexaStateBinding, _alexaStateEndpoint);
      _client = _channelFactory.CreateChannel();
    }
    #endregion Methods
  }
}
