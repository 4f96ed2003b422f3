namespace Matrix.Workstation.Users
{
    /// <summary>
    /// A pane's view permission as the control-profiles pane takes it; any
    /// <see cref="Workstation.ViewPermission"/> converts to it.
    /// </summary>
    internal sealed class ViewPermission
    {
        private ViewPermission(Workstation.ViewPermission permission)
        {
            Permission = permission;
        }

        /// <summary>
        /// The permission that decides whether the pane can be opened, closed and seen.
        /// </summary>
        public Workstation.ViewPermission Permission { get; }

        public static implicit operator ViewPermission(Workstation.ViewPermission permission)
        {
            return permission == null ? null : new ViewPermission(permission);
        }
    }
}
