namespace Matrix.Workstation.NetLogic;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common.Db;

/// <summary>
/// A cache of <see cref="NetLogicEquation"/> objects backed by the NetLogic database. The cache
/// keeps its internal collection in step with the equations that are added or removed through it.
/// The cache also implements a simple enumerator that exposes all cached equations.
/// </summary>
internal sealed class NetLogicEquationCache : IEnumerable<NetLogicEquation>
{
    private List<NetLogicEquation> Equations { get; } = new();

    private NetLogicEquationParser EquationParser { get; } = new();

    private NetLogicEquationSerializer EquationSerializer { get; } = new();

    public NetLogicEquationCache(INetLogicDB database)
    {
        Database = database;
    }

    private INetLogicDB Database { get; }

    public event EventHandler<NetLogicEquation> EquationAdded;

    /// <summary>
    /// Rebuilds the in-memory list from the database. Any equations already cached are dropped
    /// first, so calling this twice never leaves duplicates.
    /// </summary>
    public void Load()
    {
        Equations.Clear();

        foreach (var equation in Database.GetEquations())
        {
            LoadEquation(equation);
        }
    }

    /// <summary>
    /// Parses the stored condition text into the equation tree and its condition list, then appends
    /// the result to the cache. The caller decides whether the entry replaces an older one.
    /// </summary>
    private NetLogicEquation LoadEquation(Common.Db.NetLogicEquation e)
    {
        var parseResult = EquationParser.Convert(e.Condition);

        var equation = new NetLogicEquation(
            e.Name,
            e.Comment,
            e.IsEnabled,
            parseResult.Equation,
            parseResult.Conditions,
            e.Outputs);

        Equations.Add(equation);

        return equation;
    }

    private Common.Db.NetLogicEquation CreateDatabaseEquation(NetLogicEquation e)
    {
        var equation = new Common.Db.NetLogicEquation(
            e.Name,
            EquationSerializer.Convert(e.Logic),
            e.IsEnabled,
            e.Comments);

        foreach (var o in e.Outputs)
        {
            equation.Outputs.Add(new NetLogicOutput(
                e.Name,
                o.Network,
                o.Node,
                o.Device,
                o.IsTracking,
                o.Action,
                o.SequenceNumber));
        }

        return equation;
    }

    /// <summary>
    /// Saves an equation under its name and replaces any stored equation with that name. The
    /// version read back from the database write is cached and returned, so callers must use the
    /// returned object rather than the one they passed in.
    /// </summary>
    public NetLogicEquation Add(NetLogicEquation equation)
    {
        lock (this)
        {
            var databaseEquation = CreateDatabaseEquation(equation);
            // The delete runs before the write, so an edited equation replaces the stored row with
            // the same name instead of adding a second one.
            Database.DeleteEquation(equation.Name);
            Equations.RemoveAll(e => e.Name == equation.Name);
            databaseEquation = Database.Write(databaseEquation);
            // The result of the database write is reloaded so the cached object carries whatever
            // the write returned, such as its Id. An older in-memory entry with the same name is
            // dropped together with the stored row.
            equation = LoadEquation(databaseEquation);
        }

        // Raised outside the lock, so handlers that enumerate the cache or take the lock
        // themselves do not run while the lock is held.
        EquationAdded?.Invoke(this, equation);

        return equation;
    }

    /// <summary>
    /// An unknown id is ignored. The database delete is by name, so it removes every stored
    /// equation with that name.
    /// </summary>
    public void Remove(int id)
    {
        lock (this)
        {
            var value = Equations.FirstOrDefault(e => e.Id == id);

            if (value != null)
            {
                Database.DeleteEquation(value.Name);
                Equations.Remove(value);
            }
        }
    }

    /// <summary>
    /// This enumerates the live list without taking the lock. Callers that need a stable view copy
    /// it under lock on the cache instance.
    /// </summary>
    public IEnumerator<NetLogicEquation> GetEnumerator() => Equations.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
