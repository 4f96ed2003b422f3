/*
 * Mirrors the sign service for the signs pane. Load copies the current servers and signs into view
 * models and subscribes to service updates, which are applied on the UI thread through
 * InvokeUiIdle; Close empties the list and unsubscribes. Override and Release act on every
 * selected sign and are enabled only while override mode is on and the user may control signs.
 * Closing offers to release overridden signs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.Signs
{
	internal sealed class SignsPaneViewModel : BindableBase
	{
		private bool _isOverrideEnabled;
		private bool _isSending;
		private bool _canUserControl;
		private string _overrideText;

		public SignsPaneViewModel(ISignService signService, IPromptDialog promptDialog, SignsViewPermission viewPermission, bool canSystemControl)
		{
			PromptDialog = promptDialog;
			ViewPermission = viewPermission;
			SignService = signService;
			CanSystemControl = canSystemControl;
			// The field is set directly, so the starting value taken from the service skips the
			// warning prompt in the setter.
			_isOverrideEnabled = SignService.IsOverrideEnabled;
			LoadCommand = new DelegateCommand(Load);
			CloseCommand = new DelegateCommand(Close);
			ClosingCommand = new DelegateCancelCommand(Closing);
			OverrideCommand = new DelegateCommand(Override, () => IsOverrideEnabled && CanUserControl);
			ReleaseCommand = new DelegateCommand(Release, () => IsOverrideEnabled && CanUserControl);

			SignService.CanSendMessagesChanged += (s, e) => UpdateCanUserControl();
			UpdateCanUserControl();
		}

		private ISignService SignService { get; }
		private IPromptDialog PromptDialog { get; }
		public SignsViewPermission ViewPermission { get; }
		public ObservableCollection<SignServerViewModel> SignServers { get; } = new ObservableCollection<SignServerViewModel>();
		public System.Windows.Input.ICommand LoadCommand { get; }
		public System.Windows.Input.ICommand CloseCommand { get; }
		public ICancelCommand ClosingCommand { get; }
		public DelegateCommand OverrideCommand { get; }
		public DelegateCommand ReleaseCommand { get; }

		public bool IsOverrideEnabled
		{
			get => _isOverrideEnabled;
			set
			{
				var isEnabled = value;
				// Only a change from off to on asks for confirmation. If the user declines,
				// isEnabled becomes false, SetProperty sees no change and nothing else runs.
				// Turning the mode off never prompts.
				if (!_isOverrideEnabled && value && !PromptDialog.OpenPrompt("Overriding messages on signs that are displaying alert messages violates UL standards. Continue?".Translate(10157), "Warning".Translate(3271)))
					isEnabled = false;

				if (SetProperty(ref _isOverrideEnabled, isEnabled))
				{
					// The service stores the value on WorkstationData; the override text is
					// cleared whenever the mode ends up off.
					SignService.IsOverrideEnabled = isEnabled;
					OverrideCommand.RaiseCanExecuteChanged();
					ReleaseCommand.RaiseCanExecuteChanged();
					if (!_isOverrideEnabled)
						OverrideText = string.Empty;
				}
			}
		}

		public string OverrideText
		{
			get => _overrideText;
			set => SetProperty(ref _overrideText, value);
		}

		public bool IsSending
		{
			get => _isSending;
			set => SetProperty(ref _isSending, value);
		}

		public bool CanSystemControl { get; }

		public bool CanUserControl
		{
			get => _canUserControl;
			set
			{
				if (SetProperty(ref _canUserControl, value))
				{
					ReleaseCommand.RaiseCanExecuteChanged();
					OverrideCommand.RaiseCanExecuteChanged();
				}
			}
		}

		private void Load()
		{
			SignService.SignUpdate += OnSignUpdate;
			SignService.SignServerUpdate += OnSignServerUpdate;

			// Each server and sign is copied once here; after that, only the update handlers
			// change them.
			foreach (var serverData in SignService.Servers)
			{
				var server = new SignServerViewModel(serverData.Id, serverData.Name)
				{
					Status = serverData.IsOnline ? "Online".Translate(2360) : "Offline".Translate(2359),
					IsOnline = serverData.IsOnline
				};

				foreach (var signData in serverData.Signs)
				{
					var sign = new SignViewModel(signData.Address)
					{
						Status = GetSignStatus(signData),
						IsOnline = signData.IsOnline
					};

					foreach (var line in GetLines(signData))
						sign.Lines.Add(new SignLineViewModel(line));

					server.Signs.Add(sign);
				}

				SignServers.Add(server);
			}
		}

		private bool Closing(bool canCancel)
		{
			// A prompt is shown only when the close can be cancelled, and true is returned on
			// every path, whatever the user answers.
			if (canCancel)
			{
				var isAnyOverridden = SignService.Servers.SelectMany(s => s.Signs).Any(s => s.IsOverridden);

				if (isAnyOverridden)
				{
					var msg = "Messages sent by the Workstation will remain on the signs until the signs are released. Do you want to release control of all signs?".Translate(10152);

					if (PromptDialog.OpenPrompt(msg, "Warning".Translate(3271)))
					{
						foreach (var serverData in SignService.Servers)
						{
							foreach (var signData in serverData.Signs.Where(s => s.IsOverridden))
								SignService.Release(serverData.Id, signData.Address);
						}
					}
				}
			}

			return true;
		}

		private void Close()
		{
			// Close undoes Load, so a later Load starts from an empty list with one subscription
			// of each handler.
			SignServers.Clear();
			SignService.SignUpdate -= OnSignUpdate;
			SignService.SignServerUpdate -= OnSignServerUpdate;
		}

		private void Release()
		{
			foreach (var server in SignServers)
			{
				// A sign is targeted when its own Override flag or its server's flag is set.
				// Server 1 flagged with signs A and B, plus sign C flagged on server 2, gives
				// three calls. With nothing selected, no call is made and IsSending keeps its
				// value.
				foreach (var s in server.Signs.Where(s => s.Override || server.Override))
				{
					// IsSending stays true until the next update from the service reaches either
					// handler below.
					IsSending = true;
					SignService.Release(server.Id, s.Address);
				}
			}
		}

		private void Override()
		{
			foreach (var server in SignServers)
			{
				foreach (var s in server.Signs.Where(s => s.Override || server.Override))
				{
					IsSending = true;
					SignService.Override(server.Id, s.Address, OverrideText);
				}
			}
		}

		/// <summary>
		/// Both the system flag passed in and the user's permission from the service must hold.
		/// </summary>
		private void UpdateCanUserControl() => CanUserControl = CanSystemControl && SignService.CanSendMessages;

		/// <summary>
		/// Null or empty lines are dropped: Line1 "FIRE" with an empty Line2 gives one line.
		/// </summary>
		private static IEnumerable<string> GetLines(Sign sign) => new[] { sign.Line1, sign.Line2 }.Where(line => !string.IsNullOrEmpty(line)).ToList();

		public SignViewModel GetSign(int serverId, string signAddress)
			=> SignServers.FirstOrDefault(ss => ss.Id == serverId)
						  ?.Signs.FirstOrDefault(s => s.Address == signAddress);

		private static string GetSignStatus(Sign sign)
		{
			// Offline takes precedence, so an offline overridden sign shows only Offline.
			if (!sign.IsOnline)
				return "Offline".Translate(2359);

			if (sign.IsOverridden)
				return string.Format("{0} - {1}", "Online".Translate(2360), "Local Control".Translate(3930));

			return "Online".Translate(2360);
		}

		private void OnSignServerUpdate(object sender, SignServerUpdateEventArgs e)
			=> Application.Current.InvokeUiIdle(() =>
			{
				IsSending = false;
				foreach (var serverData in e.SignServers)
				{
					// Servers missing from the list are not added here.
					var server = SignServers.FirstOrDefault(ss => ss.Id == serverData.Id);

					if (server != null)
					{
						server.Status = serverData.IsOnline ? "Online".Translate(2360) : "Offline".Translate(2359);
						server.IsOnline = serverData.IsOnline;
					}
				}
			});

		private void OnSignUpdate(object sender, SignUpdateEventArgs e)
			=> Application.Current.InvokeUiIdle(() =>
			{
				IsSending = false;
				foreach (var signData in e.Signs)
				{
					var server = SignServers.FirstOrDefault(ss => ss.Id == e.ServerId);

					if (server != null)
					{
						var sign = server.Signs.FirstOrDefault(s => s.Address == signData.Address);

						if (sign != null)
						{
							// A delete removes the matching sign; otherwise its lines, status and
							// online flag are rebuilt from the new data. Signs not yet shown are
							// added unless the update is a delete, and signs for unknown servers
							// are skipped.
							if (e.IsDelete)
							{
								server.Signs.Remove(sign);
								continue;
							}

							sign.Lines.Clear();
							sign.Status = GetSignStatus(signData);
							sign.IsOnline = signData.IsOnline;
							foreach (var line in GetLines(signData))
								sign.Lines.Add(new SignLineViewModel(line));
						}
						else if (!e.IsDelete)
						{
							sign = new SignViewModel(signData.Address)
							{
								Status = GetSignStatus(signData),
								IsOnline = signData.IsOnline
							};

							foreach (var line in GetLines(signData))
								sign.Lines.Add(new SignLineViewModel(line));

							server.Signs.Add(sign);
						}
					}
				}
			});
	}
}
