namespace Matrix.Workstation.NetLogic;

using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Workstation.History;

/// <summary>
/// The service runs continuously and feeds the equation evaluator and logger.
/// </summary>
internal sealed class NetLogicService : IDisposable
{
    public NetLogicService(
        NetLogicEquationCache equationCache,
        NetLogicClient client,
        NetLogicConfiguration configuration,
        CommandLogger logger,
        NetLogicEvaluator evaluator)
    {
        EquationCache = equationCache;
        Client = client;
        Configuration = configuration;
        Logger = logger;
        Evaluator = evaluator;

        // The enabled-change subscription and the startup evaluation are set up only when NetLogic
        // is allowed. The cache is still loaded either way.
        if (Configuration.IsAllowed)
        {
            Configuration.IsEnabledChanged += OnIsEnabledChanged;
            InitializeEquations();
        }

        EquationCache.Load();
    }

    private NetLogicEvaluator Evaluator { get; }

    private NetLogicEquationCache EquationCache { get; }

    private NetLogicConfiguration Configuration { get; }

    private CommandLogger Logger { get; }

    private NetLogicClient Client { get; }

    private IDisposable DelayedTask { get; set; }

    private void InitializeEquations()
    {
        // Event data is only available a moment after startup. In order to evaluate all
        // equations once at this early stage, we need to wait a moment before evaluating,
        // so any state that exists will have the outputs triggered. Afterwards, every client
        // event change and every added equation causes a new evaluation.
        DelayedTask = TaskHelpers.Delay(() =>
        {
            // IsEnabled is checked when the delay ends, so a disable that happens during the 15
            // seconds skips the evaluation and the subscriptions.
            if (Configuration.IsEnabled)
            {
                Logger.Log("Performing startup equation evaluation".Translate());

                IEnumerable<NetLogicEquation> equations;

                lock (EquationCache)
                {
                    equations = EquationCache.ToList();
                }

                Evaluator.EvaluateEquations(equations);

                // These subscriptions are added only after the first evaluation, so events that
                // arrive during startup do not start early passes.
                Client.EventChange += OnClientEventChange;
                EquationCache.EquationAdded += OnEquationAdded;
            }
        }, 15000);
    }

    private void EvaluateEquations()
    {
        // Cancelling the pending pass debounces bursts: several events within 500 ms lead to a
        // single evaluation.
        DelayedTask?.Dispose();

        DelayedTask = TaskHelpers.Delay(() =>
        {
            IEnumerable<NetLogicEquation> equations;

            // The copy is taken under the same lock that Add and Remove use, so evaluation works
            // on a consistent list.
            lock (EquationCache)
            {
                equations = EquationCache.ToList();
            }

            Evaluator.EvaluateEquations(equations);
        }, 500);
    }

    public void Dispose()
    {
        DelayedTask?.Dispose();
        Client.EventChange -= OnClientEventChange;
        EquationCache.EquationAdded -= OnEquationAdded;
    }

    private void OnIsEnabledChanged(object sender, EventArgs e)
    {
        if (!Configuration.IsEnabled)
        {
            DelayedTask?.Dispose();
            Client.EventChange -= OnClientEventChange;
            EquationCache.EquationAdded -= OnEquationAdded;
        }
        else
        {
            InitializeEquations();
        }
    }

    private void OnEquationAdded(object sender, NetLogicEquation e)
    {
        EvaluateEquations();
    }

    private void OnClientEventChange(object sender, EventArgs e)
    {
        EvaluateEquations();
    }
}
