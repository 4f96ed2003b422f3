/*
 * Menu entry with a translated "History..." label, tied to HistoryViewPermission through its base
 * class. Choosing it asks the modular view to add the "History" view or show it.
 */
namespace Matrix.Workstation.History {
    using Common;
    using Workstation.Views;


    sealed class HistoryMenuItem : PermissionMenuItem {
        public HistoryMenuItem(ModularView modularView, HistoryViewPermission viewPermission) : base(TranslatorExtensions.TranslateUi("History...", 5546), viewPermission) => ModularView = modularView;


        ModularView ModularView { get; }


        protected override void Execute() => ModularView.AddOrShow("History");
    }
}
