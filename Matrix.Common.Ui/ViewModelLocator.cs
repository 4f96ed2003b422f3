using System;
using System.Collections.Generic;

namespace Matrix.Common.Ui
{
    /// <summary>
    /// The view models that the modules share, one per type: a module registers one, another gets
    /// it by its type.
    /// </summary>
    public sealed class ViewModelLocator
    {
        private readonly Dictionary<Type, object> viewModels = new Dictionary<Type, object>();

        /// <summary>Registers the view model under T; a later one of the same type replaces it.</summary>
        public void Register<T>(T viewModel)
        {
            viewModels[typeof(T)] = viewModel;
        }

        /// <summary>The view model registered under T; null (the default) when none is.</summary>
        public T Get<T>()
        {
            return viewModels.TryGetValue(typeof(T), out var viewModel) ? (T)viewModel : default(T);
        }
    }
}
