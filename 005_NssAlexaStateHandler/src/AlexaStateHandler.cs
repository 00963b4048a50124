using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Alexa.Extensions;

namespace NssAlexaStateHandler
{
  [Export(typeof(IAlexaStateHandler))]
  public class AlexaStateHandler : IAlexaStateHandler
  {
    private AlexaStateManager _stateManager;
    private readonly Task _stateManagerCreation;

    public AlexaStateHandler()
    {
      // Channel setup runs on a pool thread so constructing the export never waits on the service;
      // state changes wait for it.
      _stateManagerCreation = Task.Run(() =>
      {
        _stateManager = new AlexaStateManager();
      });
    }

    ~AlexaStateHandler()
    {
      try
      {
        _stateManager.CloseConnection();
      }
      catch
      {
      }
    }

    public async Task OnStateChangedAsync(AlexaState newState)
    {
      var sendStateTask = _stateManagerCreation.ContinueWith(created => _stateManager.SetAlexaState(newState), TaskScheduler.Default);

      // Send failures are swallowed; they never reach the host.
      try
      {
        await sendStateTask.ConfigureAwait(false);
      }
      catch
      {
        // do nothing
      }
    }
  }
}
