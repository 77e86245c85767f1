/*
 * Singleton registry and navigation history for menu screens. Screens register themselves, can be
 * found by exact type or by class name, and report when they open or close. Screens marked
 * includedInBreadcrumbs build a back stack. GoToPreviousScreen unwinds that stack by closing the
 * current screen and reopening the one below it after moveDelay.
 */
using Alrenix.Framework.Utility;
using VoxelBusters.NativePlugins.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using UnityEngine;

namespace Alrenix.Framework.Menu{

	public class MenuScreenManager : Singleton<MenuScreenManager>
	{
		[HideInInspector]
		public static float moveDelay = 0;
		[HideInInspector]
		public List<MenuScreenBase> menuScreens = new List<MenuScreenBase>();
		[HideInInspector]
		public List<MenuScreenBase> screensVisitedTrace = new List<MenuScreenBase>();
        private MenuScreenBase currentScreen;
        [HideInInspector]
        public MenuScreenBase GetCurrentScreen{
			get{ return currentScreen;}
		}

		void Update()
		{
		}

		public void AddMenuScreen(MenuScreenBase menuScreen)
		{
			menuScreens.Add(menuScreen);
		}

		public MenuScreenBase GetMenuScreen(System.Type menuScreen)
		{
			// Matches the exact type, so a subclass of the requested type is not found; the first
			// registered match wins.
			return menuScreens.Find(x => x.GetType() == menuScreen);
		}

		public T GetMenuScreen<T>() where T : MenuScreenBase
		{
			return (menuScreens.Find(x => x.GetType() == typeof(T)) as T);
		}

		public MenuScreenBase GetMenuScreen(string menuName)
		{
			return menuScreens.Find(x => x.GetType().Name == menuName);
		}

		public void VisitScreen(MenuScreenBase menuScreen)
		{
			currentScreen = menuScreen;

			if(menuScreen.includedInBreadcrumbs)
			{
				AddScreenToVisitedTrace(menuScreen);
			}
		}

		public void LeaveScreen(MenuScreenBase menuScreen)
		{
			// When the current screen is kept out of the history, the top of the trace becomes
			// current again. A screen that is in the history stays current until another screen is
			// visited.
			if(!currentScreen.includedInBreadcrumbs)
			{
				currentScreen = GetLastScreen();
			}
		}

		public void GoToPreviousScreen()
		{
			// Does nothing when the trace holds no screen other than the current one, as with an
			// empty trace, or just [A] with A current.
			if(screensVisitedTrace.FindLast(x => x != currentScreen) == null)
			{
				return;
			}
			screensVisitedTrace.Remove(currentScreen);
			currentScreen.CloseMenu();
			currentScreen = GetLastScreen();
			currentScreen.OpenMenuWithDelay();
		}

		public void CloseCurrentScreen()
		{
			currentScreen.CloseMenu();
		}

		private void AddScreenToVisitedTrace(MenuScreenBase menuScreen)
		{
			// Revisiting a screen cuts the trace back to it instead of adding a duplicate:
			// visiting B in [A, B, C] gives [A, B].
			if(!screensVisitedTrace.Contains(menuScreen))
			{
				screensVisitedTrace.Add(menuScreen);
			}
			else
			{
				//Go to the index of the last menu of its type, delete all forward items
				int lastIndex = screensVisitedTrace.IndexOf(menuScreen);
				for(int i = screensVisitedTrace.Count-1; i > lastIndex; i--)
				{
					screensVisitedTrace.RemoveAt(i);
				}
			}
		}

		private MenuScreenBase GetLastScreen()
		{
			if(screensVisitedTrace.Count > 0)
			{
				return screensVisitedTrace[screensVisitedTrace.Count-1];
			}
			return null;
		}

		static AlertDialogCompletion quitDialog;
		private void PromptToQuit()
		{
			NPBinding.UI.ShowAlertDialogWithMultipleButtons("Quit [game title]?", "Are you sure you want to stop playing [game title]?", new string[]{"No","Yes"},quitDialog);
            throw new Alrenix.Framework.Utility.TODOException("Need to add the localization and game title reference!!");
		}

		private void Quit(string _buttonPressed)
		{
			if(_buttonPressed.Equals("Yes"))
			{
				UnityEngine.Application.Quit();
			}
		}
		
		/// <summary>
		/// Lists the class names of every type in MenuScreenBase's assembly that derives from it,
		/// leaving out MenuScreenBase itself.
		/// </summary>
		public static string[] GetMenuScreenBaseNames()
		{
			IEnumerable<System.Type> menuScreenBaseTypes = typeof(MenuScreenBase).Assembly.GetTypes().Where( type => type.IsSubclassOf( typeof(MenuScreenBase) ) );
			string[] menuScreenBaseNamesArray = new string[menuScreenBaseTypes.Count()];
			int i = 0;
			foreach( Type type in menuScreenBaseTypes)
			{
				menuScreenBaseNamesArray[i] = type.Name;
				i++;
			}
			return menuScreenBaseNamesArray;
		}
	}
}
