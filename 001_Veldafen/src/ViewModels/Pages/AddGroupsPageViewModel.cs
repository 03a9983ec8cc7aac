/*
 * Lets the user choose how many groups to add, builds that many default groups from the group
 * numbers the session reports as unused, and passes them to a colour-selection page. On navigation
 * it loads UnusedGroupNumbers behind a busy overlay. Both create commands later read that list,
 * check the requested count against its size, and take numbers from its front. A failure while
 * loading or building goes through the error handler and then navigates back.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Veldafen.Models;
using Veldafen.Services.Data;
using Veldafen.Services.Errors;

namespace Veldafen.ViewModels.Pages
{
	public class AddGroupsPageViewModel : PageViewModelBase
	{
		/// <summary>
		/// Lower bound for the out-of-bounds message; the upper bound passed with it is the literal
		/// 250.
		/// </summary>
		private const int MIN_NUMBER_OF_TOTAL_GROUPS_TO_ADD = 1;

		private readonly ISessionData _sessionData;
		private readonly IPageDialogService _pageDialogService;
		private readonly IErrorHandler _errorHandler;

		private bool _isBusy;
		private string _modalBusyText;

		/// <summary>
		/// Defaults to one group and is not clamped here: zero or a negative value makes the create
		/// loop add no groups, and navigation still goes ahead with an empty list.
		/// </summary>
		private int _numberOfGroupsToAdd = 1;
		
		public DelegateCommand NavigateBackCommand { get; }
		public DelegateCommand CreateDefaultGroupsCommand { get; }
		public DelegateCommand NewCreateDefaultGroupsCommand { get; }

		public AddGroupsPageViewModel(IEventAggregator eventAggregator, INavigationService navigationService, 
			ISessionData sessionData, IPageDialogService pageDialogService, IErrorHandler errorHandler) :
				base(eventAggregator, navigationService)
		{
			_sessionData = sessionData;
			_pageDialogService = pageDialogService;
			_errorHandler = errorHandler;

			NavigateBackCommand = new DelegateCommand(NavigateBackAsync);
			CreateDefaultGroupsCommand = new DelegateCommand(CreateDefaultGroups);
			NewCreateDefaultGroupsCommand = new DelegateCommand(NewCreateDefaultGroups);
		}

		public string NumberOfGroupsEntryLabel => Views.Resources.Languages.AppResources.AddGroupsPage_NumberOfGroupsToAdd_text.Replace(":", "");
		public string NumberOfGroupsOutOfBoundsErrorMessage => string.Format(Views.Resources.Languages.AppResources.AddGroupsPage_NumberOfGroupsToAddOutOfBounds_text, MIN_NUMBER_OF_TOTAL_GROUPS_TO_ADD, 250);

		public bool IsBusy
		{
			get => _isBusy;
			private set => SetProperty(ref _isBusy, value);
		}

		public string ModalBusyText
		{
			get => _modalBusyText;
			private set => SetProperty(ref _modalBusyText, value);
		}

		public int NumberOfGroupsToAdd
		{
			get => _numberOfGroupsToAdd;
			set => SetProperty(ref _numberOfGroupsToAdd, value);
		}

		/// <summary>
		/// Filled in OnNavigatedTo; the create commands hand numbers out in its list order and use
		/// its Count as how many groups are free.
		/// </summary>
		public ObservableCollection<string> UnusedGroupNumbers { get; set; }
												
		/// <summary>
		/// Declared async void, so navigation does not wait for the load; IsBusy stays true until
		/// GetUnusedGroupNumbersAsync finishes or fails.
		/// </summary>
		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			ModalBusyText = Views.Resources.Languages.AppResources.Generic_Loading_Text;
			IsBusy = true;
			
			base.OnNavigatedTo(parameters);

			try
			{
				UnusedGroupNumbers = await _sessionData.GetUnusedGroupNumbersAsync();
			}
			catch (Exception ex)
			{
				// On a failed load the error is reported and the page navigates back; the busy
				// state is still cleared below because the catch does not return.
				await _errorHandler.TrackAndShowPopUpFor(ex);
				await Services.Utilities.TestableGoBackAsync(NavigationService);
			}
			
			IsBusy = false;
			ModalBusyText = string.Empty;
		}
		
		private async void NavigateBackAsync()
		{
			await Services.Utilities.TestableGoBackAsync(NavigationService);
		}
		
		private async void CreateDefaultGroups()
		{
			try
			{
				var numberOfUnusedGroups = UnusedGroupNumbers.Count;
				// The total is taken as 250, so the assigned count is what remains: with 240
				// unused numbers, 10 are assigned.
				var numberOfAssignedGroups = 250 - numberOfUnusedGroups;
				
				// Asking for more groups than are free shows an alert and stops: 245 requested
				// with 240 unused gives the message with 250, 10 and 240, and no groups are built.
				if (NumberOfGroupsToAdd > numberOfUnusedGroups)
				{
					var message = string.Format(Views.Resources.Languages.AppResources.AddGroupsPage_TooManyGroupsAfterAdd_text,
						250, numberOfAssignedGroups, numberOfUnusedGroups);
					await _pageDialogService.DisplayAlertAsync(Views.Resources.Languages.AppResources.Generic_TooManyGroups_Text, message, Views.Resources.Languages.AppResources.Generic_OK_Button);
					return;
				}
				
				var groupList = new List<VeldafenGroup>();

				for (var groupListIndex = 0; groupListIndex < NumberOfGroupsToAdd; groupListIndex++)
				{
					// Takes the first NumberOfGroupsToAdd unused numbers in list order; the check
					// above keeps the index inside the list.
					var groupNumber = UnusedGroupNumbers[groupListIndex];

					// Each name is the localised group text, a space and the number; every new
					// group gets ColorId "0".
					var newGroup = new VeldafenGroup
					{
						GroupNumber = groupNumber,
						Name = Views.Resources.Languages.AppResources.Generic_Group_Text + " " + groupNumber,
						ColorId = "0",
					};
					groupList.Add(newGroup);
				}
				
				var p1 = new NavigationParameters();
				p1.Add("GroupList", groupList);
				await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "SelectColorFixtureGroupsPage", p1);
			}
			catch (Exception ex)
			{
				await _errorHandler.TrackAndShowPopUpFor(ex);
				await Services.Utilities.TestableGoBackAsync(NavigationService);
			}
		}
		
		/// <summary>
		/// Builds the same groups by the same rule as CreateDefaultGroups; the only difference is
		/// that the list goes to NewSelectColorFixtureGroupsPage.
		/// </summary>
		private async void NewCreateDefaultGroups()
		{
			try
			{
				var numberOfUnusedGroups = UnusedGroupNumbers.Count;
				var numberOfAssignedGroups = 250 - numberOfUnusedGroups;
				
				if (NumberOfGroupsToAdd > numberOfUnusedGroups)
				{
					var message = string.Format(Views.Resources.Languages.AppResources.AddGroupsPage_TooManyGroupsAfterAdd_text,
						250, numberOfAssignedGroups, numberOfUnusedGroups);
					await _pageDialogService.DisplayAlertAsync(Views.Resources.Languages.AppResources.Generic_TooManyGroups_Text, message, Views.Resources.Languages.AppResources.Generic_OK_Button);
					return;
				}
				
				var groupList = new List<VeldafenGroup>();

				for (var groupListIndex = 0; groupListIndex < NumberOfGroupsToAdd; groupListIndex++)
				{
					var groupNumber = UnusedGroupNumbers[groupListIndex];

					var newGroup = new VeldafenGroup
					{
						GroupNumber = groupNumber,
						Name = Views.Resources.Languages.AppResources.Generic_Group_Text + " " + groupNumber,
						ColorId = "0",
					};
					groupList.Add(newGroup);
				}

				var p1 = new NavigationParameters();
				p1.Add("GroupList", groupList);
				await Services.Utilities.TestableNavigateAsyncByString(NavigationService, "NewSelectColorFixtureGroupsPage", p1);
			}
			catch (Exception ex)
			{
				await _errorHandler.TrackAndShowPopUpFor(ex);
				await Services.Utilities.TestableGoBackAsync(NavigationService);
			}
		}
	}
}
