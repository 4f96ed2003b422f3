/*
 * Edits one sign's name and IP address and persists them through SignDatabase. ValidationError
 * reports the first failing field, name before IP. Save does nothing unless the sign is valid and
 * dirty, then chooses one of three writes: add for a new sign, delete then add when the IP
 * changed, or update otherwise.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;

    internal sealed class SignViewModel : ValidationBindableBase
    {
        public SignViewModel(
            SignDatabase database,
            DbOutputAppliance? model = null)
        {
            Database = database;
            // A sign built without a model has Id 0 and counts as new.
            Id = model?.OutputKey ?? 0;
            Name = new RequiredTextViewModel(model?.Description, OnChange);
            IpAddress = new IpAddressViewModel(model?.IPAddress, OnChange);
            IsNew = !model.HasValue;
        }

        /// <summary>
        /// The name is set with the change callback, so later edits to it raise OnChange.
        /// </summary>
        public SignViewModel(SignDatabase database, string name)
            : this(database)
        {
            // The chained constructor has already built Name from a null value; this replaces it,
            // so the sign starts prefilled with the name but is still new.
            Name = new RequiredTextViewModel(name, OnChange);
        }

        private SignDatabase Database { get; }

        public int Id { get; private set; }

        public RequiredTextViewModel Name { get; }

        public IpAddressViewModel IpAddress { get; }

        public override string ValidationError
        {
            get
            {
                if (!Name.IsValid)
                {
                    return "Please enter a Description".Translate(10145);
                }

                if (!IpAddress.IsValid)
                {
                    return "Please enter a valid IP".Translate(6306);
                }

                return null;
            }
        }

        /// <summary>
        /// A new sign stays dirty until its first save, even if nothing was edited.
        /// </summary>
        public override bool IsDirty => IsNew || IpAddress.IsDirty || Name.IsDirty;

        public void Save()
        {
            if (IsValid && IsDirty)
            {
                // Both are read before the Commit calls, so whether the IP changed and what it was
                // are still known afterwards.
                var hasIpChanged = IpAddress.IsDirty;
                var initialIp = IpAddress.InitializedValue;

                Name.Commit();
                IpAddress.Commit();

                if (IsNew)
                {
                    Id = Database.Add(Name.Value, IpAddress.Value);
                    IsNew = false;
                }
                else if (hasIpChanged)
                {
                    Database.Delete(initialIp);
                    Id = Database.Add(Name.Value, IpAddress.Value);
                }
                else
                {
                    // Update is given the unchanged IP together with the new name, not the Id.
                    Database.Update(Name.Value, IpAddress.Value);
                }

                // Listeners are notified again, since the dirty and new state changed during the
                // save.
                OnChange();
            }
        }
    }
}
