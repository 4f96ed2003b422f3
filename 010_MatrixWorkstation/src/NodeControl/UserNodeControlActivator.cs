using System;
using System.ComponentModel;
using System.Reactive.Linq;

using JetBrains.Annotations;

using Matrix.Workstation.Users;

namespace Matrix.Workstation.NodeControl
{
	// Include code attributes because it's used in XAML so it won't be seen as having a reference
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers), Localizable(false)]
	internal static class UserNodeControlActivator
	{
		#region Methods

		/// <summary>
		/// Initialize the user node control activator to return the nodes on the current user's profile.
		/// </summary>
		/// <param name="userChangedEvent">The user changed event to create activator.</param>
		/// <param name="requestControl">The action to use to request control of a node.</param>
		/// <returns>The subscription that requests control of the user's nodes.</returns>
		public static IDisposable Initialize(IObservable<UserChangedEvent> userChangedEvent, Action<INode> requestControl)
		{
			// A user with no control profile is skipped, and each node in a profile is passed to
			// requestControl separately. The same nodes are requested again on every user change.
			return userChangedEvent
				.Select(e => e.User)
				.Select(user => user.ControlProfile)
				.Where(controlProfile => controlProfile != null)
				.SelectMany(controlProfile => controlProfile.Nodes)
				.Subscribe(requestControl);
		}

		#endregion
	}
}
