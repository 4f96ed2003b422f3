namespace Matrix.Workstation.NetLogic;

using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History;

// True == "ON", False == "OFF".

internal sealed class NetLogicEvaluator
{
    public NetLogicEvaluator(
        NetLogicClient client,
        NetLogicCommandServiceFactory commandServiceFactory,
        CommandLogger logger,
        NetLogicConfiguration configuration)
    {
        this.Client = client;
        CommandServiceFactory = commandServiceFactory;
        Logger = logger;
        Configuration = configuration;
    }

    private NetLogicClient Client { get; }

    private NetLogicCommandServiceFactory CommandServiceFactory { get; }

    private CommandLogger Logger { get; }

    private NetLogicConfiguration Configuration { get; }

    /// <summary>
    /// Runs one evaluation pass over a snapshot of the equations. Outputs fire only on a change
    /// between the state before this pass and the state the pass computes.
    /// </summary>
    public void EvaluateEquations(IEnumerable<NetLogicEquation> equations)
    {
        var snapshotEquations = equations.ToList();

        // Evaluate each condition in each equation. The conditions must be updated first,
        // the previous state of each equation is used to determine if it has changed state.
        //
        // Next, all the equations are evaluated, if there has been a change, the output actions
        // are triggered.

        EvaluateConditions(snapshotEquations);

        foreach (var equation in snapshotEquations)
        {
            // The state from the previous pass is read before Evaluate changes it. A null state on
            // the first pass differs from either result, so every enabled equation triggers its
            // outputs once.
            var isActive = equation.IsActive;

            var value = equation.Evaluate();

            if (isActive != value)
            {
                if (equation.IsEnabled)
                {
                    string message = value ? "On".Translate() : "Off".Translate();
                    Logger.Log("Equation '%1' has changed state to %2, outputs are being evaluated".Translate(equation.Name, message));
                    TriggerOutputs(equation, snapshotEquations);
                }
                else
                {
                    Logger.Log("Equation '%1' has changed state, but equation is disabled (outputs are not evaluated)".Translate(equation.Name));
                }
            }
        }
    }

    private void EvaluateConditions(IEnumerable<NetLogicEquation> equations)
    {
        foreach (var equation in equations)
        {
            foreach (var condition in equation.Conditions)
            {
                // XOR operation : '0' XOR '0' = '0', '1' XOR '1' = '0', '1' XOR '0' = '1', and '0' XOR '1' = '1'.
                condition.IsSatisfied = Client.HasOffnormalEvent(condition.Network, condition.Node, condition.Device, condition.DeviceType, condition.Status)
                    ^ !condition.IsOffnormal;
            }
        }
    }

    private void TriggerOutputs(
        NetLogicEquation equation,
        IReadOnlyCollection<NetLogicEquation> equations)
    {
        // A null state counts as inactive, so outputs take the deactivation path.
        bool isActive = equation.IsActive.GetValueOrDefault();

        foreach (var equationOutput in equation.Outputs)
        {
            var device = Configuration.GetDevice(Device.GetKey(
                equationOutput.Network, // network address
                equationOutput.Node,
                equationOutput.Device));

            // Outputs whose key does not resolve to a configured device are skipped silently.
            if (device != null)
            {
                if (isActive)
                {
                    // Activation of an output - always send the command
                    SendCommand(device, equationOutput.Action, false);
                }
                else if (equationOutput.IsTracking)
                {
                    // Deactivation of an output - if equation is tracking, search for any other active
                    // equation that contains this output in its outputs. If one is not found, send an
                    // inverse command.
                    NetLogicEquation anyActiveEquation = GetAnyActivatingEquation(equationOutput, equations);

                    if (anyActiveEquation != null)
                    {
                        string output = $"{device.Node.Network.Name} {device.Node.Address} {device.Address}";
                        Logger.Log("Output '%1' cannot change state, it is still in a forced state by equation '%2'".Translate(output, anyActiveEquation.Name), device);
                    }
                    else
                    {
                        SendCommand(device, equationOutput.Action, true);
                    }
                }
            }
        }
    }

    // An output will only be deactivated if there are no active equations that contain it
    private static NetLogicEquation GetAnyActivatingEquation(NetLogicOutput output, IEnumerable<NetLogicEquation> equations)
    {
        foreach (var equation in equations.Where(e => e.Test()))
        {
            foreach (var o in equation.Outputs)
            {
                if (o != output && o.Network == output.Network && o.Node == output.Node && o.Device == output.Device)
                {
                    return equation;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up the action among the commands permitted for the device's node type. If the action
    /// is not found, nothing is logged and nothing is sent.
    /// </summary>
    private void SendCommand(IDevice device, int actionId, bool inverse)
    {
        var commandService = CommandServiceFactory.Create(device, Client.InternalClient);
        var deviceName = $"{device.Node.Network.Name} {device.Node.Address} {device.Address}";
        var command = commandService.GetCommands().FirstOrDefault(a => a.Action == actionId);

        if (command != null)
        {
            if (inverse)
            {
                Logger.Log("Command '%1' is being reversed to output '%2'".Translate(command.Name, deviceName), device);
            }
            else
            {
                Logger.Log("Command '%1' is being sent to output '%2'".Translate(command.Name, deviceName), device);
            }

            commandService.ExecuteCommand(actionId, device, inverse);
        }
    }
}
