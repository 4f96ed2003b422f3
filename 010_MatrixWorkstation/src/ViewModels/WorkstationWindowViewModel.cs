/*
 * Supports the main window. It shows the logged-in user's name, a clock refreshed by polling, and
 * a monitoring profile tooltip refreshed on demand. It also exposes the login command and the key
 * command catalog. CloseCommand disposes the clock polling, which stops the time updates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;
using Matrix.Workstation.Users;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
	internal sealed class WorkstationWindowViewModel : BindableBase
	{
		private string _userName;
		private string _monitoringProfileTooltip;
		private DateTime _dateTime = DateTime.Now;

		public WorkstationWindowViewModel(IUserLoginService userLoginService, KeyCommandCatalog keyCommandCatalog)
		{
			UserLoginService = userLoginService;
			KeyCommands = keyCommandCatalog;

			UserLoginService.UserChanged.Subscribe(user => UserName = user.Name);

			// Poll gets an interval argument of 1000 and a callback that sets DateTime; the
			// disposable it returns is what CloseCommand disposes.
			Clock = TaskHelpers.Poll(() => DateTime = DateTime.Now, 1000);

			LoginCommand = new DelegateCommand(UserLoginService.LogIn);
			CloseCommand = new DelegateCommand(Clock.Dispose);
			UpdateToolTip = new DelegateCommand(Update);
		}

		private IUserLoginService UserLoginService { get; }

		private IDisposable Clock { get; }

		public ICommand LoginCommand { get; }

		public ICommand CloseCommand { get; }

		public ICommand UpdateToolTip { get; }

		public IEnumerable<KeyCommand> KeyCommands { get; }

		/// <summary>
		/// The tooltip is read when UpdateToolTip runs, not pushed, so it shows the profile name
		/// from the last run.
		/// </summary>
		public void Update()
		{
			MonitoringProfileTooltip = UserLoginService.MonitoringProfileName;
		}

		public string MonitoringProfileTooltip
		{
			get { return _monitoringProfileTooltip; }
			set { SetProperty(ref _monitoringProfileTooltip, value); }
		}

		public string UserName
		{
			get { return _userName; }
			set { SetProperty(ref _userName, value); }
		}

		public DateTime DateTime
		{
			get { return _dateTime; }
			set { SetProperty(ref _dateTime, value); }
		}
	}
}
