/*
 * Keeps one shared list of color slots in step across all color-capable controllers. Reading
 * gathers each responding controller's colors and picks as master the list that matches the most
 * other controllers. It then pushes deletes, adds and edits so the others match, pads missing
 * slots up to 250 with placeholders, and appends ten color-wheel slots. Writing sends one color to
 * every responding color controller. Controllers that throw are marked not responding and reported
 * together after all calls finish; errors from that report are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Constants;
using Veldafen.Services.ControllerCommunication.Service;
using Veldafen.Services.Data.Controller;
using Prism.Mvvm;

namespace Veldafen.Services.Data.Color
{
    public class ColorData : BindableBase, IColorData
    {
        private readonly IControllerCommAndData _controllerCommAndData;
        private readonly IControllerCommunicationService _controllerCommunicationService;
        /// <summary>
        /// The list bound to the UI. Several methods replace it through the setter so change
        /// notification fires, while Clear and Add change it in place.
        /// </summary>
        private ObservableCollection<VeldafenColor> _controllerColors = new ObservableCollection<VeldafenColor>();


        public ColorData(IControllerCommAndData controllerCommAndData,
            IControllerCommunicationService controllerCommunicationService)
        {
            _controllerCommAndData = controllerCommAndData;
            _controllerCommunicationService = controllerCommunicationService;
        }

        public ObservableCollection<VeldafenColor> ControllerColors
        {
            get => _controllerColors;
            set => SetProperty(ref _controllerColors, value);
        }


        /// <summary>
        /// Non-responding controllers are pinged first, so one that has come back also gets the
        /// color. Controllers that still don't respond, or aren't color controllers, are skipped
        /// without error.
        /// </summary>
        public async Task AddOrEditColorForAllControllers(VeldafenColor color)
        {
            var unreachableControllers = new List<VeldafenController>();

            await _controllerCommAndData.PingNonRespondingControllersAsync();

            // All sends run at once and WhenAll waits for every one. Exceptions are caught per
            // controller, so one failure does not stop the others.
            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsResponding && controller.IsColorController)
                        await _controllerCommunicationService.AddOrEditColor(controller, color);
                }
                catch
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                _controllerCommAndData.AlertUserOfPossibleCommunicationErrors(unreachableControllers);
            }
            catch
            {
                // ignored
            }
        }

        public async Task<ObservableCollection<VeldafenColor>> GetColorsFromAllControllersAsync()
        {
            // Refreshes the controller list first. If no found controller is a color controller,
            // the property is replaced with an empty list, which is returned.
            await _controllerCommAndData.CheckForControllersAsync();

            if (_controllerCommAndData.ControllersFound == null ||
                _controllerCommAndData.ControllersFound.Count <= 0 ||
                !_controllerCommAndData.ControllersFound.Any(c => c.IsColorController))
            {
                ControllerColors = new ObservableCollection<VeldafenColor>();
                return ControllerColors;
            }

            // Cleared in place so colors from a previous read are not mixed into this one.
            ControllerColors.Clear();

            await _controllerCommAndData.PingNonRespondingControllersAsync();

            var controllerColorsDict = new Dictionary<VeldafenController, ObservableCollection<VeldafenColor>>();

            var unreachableControllers = new List<VeldafenController>();

            await Task.WhenAll(_controllerCommAndData.ControllersFound.Select(async controller =>
            {
                try
                {
                    if (controller.IsColorController && controller.IsResponding)
                    {
                        var colorListAndConnectionStatus =
                            await _controllerCommunicationService
                                .GetColors(controller);
                        // Only responding color controllers whose GetColors call succeeds get an
                        // entry here.
                        controllerColorsDict.Add(controller, colorListAndConnectionStatus.ColorList);
                    }
                }
                catch (Exception)
                {
                    unreachableControllers.Add(controller);
                    controller.IsResponding = false;
                }
            }));

            try
            {
                _controllerCommAndData.AlertUserOfPossibleCommunicationErrors(unreachableControllers);

                // Merging runs only if some controller is still responding and at least one list
                // came back.
                if (_controllerCommAndData.ControllersFound.Any(c => c.IsResponding) && controllerColorsDict.Count > 0)
                {
                    var masterController = MergeAndSortColorList(controllerColorsDict);
                    await PushColorListUpdates(masterController, ControllerColors, controllerColorsDict);

                    // Fills any IDs from 1 to 250 missing from the master list with placeholders,
                    // then adds IDs 251 to 260 for the color wheel. A master using only IDs within
                    // 1 to 250 therefore ends with 260 entries.
                    PopulateUnusedControllerColors(250);
                    ControllerColors = PopulateColorWheelColors(ControllerColors);
                }
            }
            catch (Exception)
            {
                // application is in an invalid state... just move on and try it later
            }

            return ControllerColors;
        }

        /// <summary>
        /// Chooses the master list by agreement. Every pair of exactly matching lists scores a
        /// point for both controllers, and the highest scorer wins. For example, if A and B match
        /// and C differs, A and B score 1 and C scores 0, so A's or B's controller becomes master.
        /// Returns null and empties ControllerColors when there is nothing to merge.
        /// </summary>
        public VeldafenController MergeAndSortColorList(
            Dictionary<VeldafenController, ObservableCollection<VeldafenColor>> controllerColorsDict)
        {
            if (controllerColorsDict == null || controllerColorsDict.Count == 0)
            {
                ControllerColors = new ObservableCollection<VeldafenColor>();
                return null;
            }

            // order colorlists in descending order of size, so we start with largest list as our model
            var orderedColorsDict = controllerColorsDict.OrderByDescending(kvp => kvp.Value.Count)
                .ToDictionary(orderedKvp => orderedKvp.Key, orderedKvp => orderedKvp.Value);

            // group and count controller colorlists using count as target value, will ultimalely tell us where the largest group of equivalent color lists is
            var groupingDict = orderedColorsDict.Keys.ToDictionary(controller => controller, controller => 0);

            for (var outerLoopIterator = 0; outerLoopIterator < orderedColorsDict.Count; outerLoopIterator++)
            {
                var outerKvp = orderedColorsDict.ElementAt(outerLoopIterator);
                for (var innerLoopIterator = outerLoopIterator + 1;
                    innerLoopIterator < orderedColorsDict.Count;
                    innerLoopIterator++)
                {
                    var innerKvp = orderedColorsDict.ElementAt(innerLoopIterator);
                    // Empty lists never score, so controllers that all returned no colors cannot
                    // outvote one that has colors.
                    if (!AreControllerColorListsSame(outerKvp.Value, innerKvp.Value) ||
                        outerKvp.Value.Count <= 0) continue;
                    groupingDict[outerKvp.Key]++;
                    groupingDict[innerKvp.Key]++;
                }
            }

            // use target value, which is count of similar data controllers, to find the largest group of equivalent color lists
            var masterController = groupingDict.OrderByDescending(cv => cv.Value).FirstOrDefault().Key;

            // set the ColorList that will be shared with rest of controllers and is now considered the 'master' data
            ControllerColors = new ObservableCollection<VeldafenColor>(orderedColorsDict[masterController].OrderBy(c => int.Parse(c.ColorId)).ToList());

            // Return the 'master' controller so we can use it as a model for what we want the rest of the controllers datasets to be
            return masterController;
        }

        /// <summary>
        /// Makes each non-master controller match the master. Extra IDs are deleted first. Then
        /// each master color that is missing on the controller, or differs in hue or saturation, is
        /// sent with AddOrEditColor. Exceptions from AddOrEditColor propagate to the caller.
        /// </summary>
        public async Task PushColorListUpdates(VeldafenController masterController,
            ObservableCollection<VeldafenColor> masterColorList, Dictionary<VeldafenController,
                ObservableCollection<VeldafenColor>> controllerColorsDict)
        {
            if (Utilities.ContainsNullValues(masterController, masterColorList, controllerColorsDict))
                return;

            foreach (var controllerColorsKvp in controllerColorsDict.Where(controllerColorsKvp =>
                controllerColorsKvp.Key != masterController))
            {
                //  delete older controllers with old data structures
                await DeleteBadColors(masterColorList, controllerColorsKvp);
                // DeleteBadColors may have marked the controller as not responding, so this is
                // checked again before adds and edits.
                if (!controllerColorsKvp.Key.IsResponding) continue;

                //  either add or edit colors that differ
                foreach (var color in masterColorList)
                {
                    // Matched by exact ColorId string, so "7" and "07" count as different slots.
                    var controllerColor = controllerColorsKvp.Value.FirstOrDefault(c => string.Equals(c.ColorId, color.ColorId));

                    if (controllerColor == null)
                    {
                        await _controllerCommunicationService.AddOrEditColor(controllerColorsKvp.Key, color);
                    }
                    else if (color.HueInt != controllerColor.HueInt || color.SaturationInt != controllerColor.SaturationInt)
                    {
                        await _controllerCommunicationService.AddOrEditColor(controllerColorsKvp.Key, color);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes from one controller every color whose ColorId is absent from the master list. A
        /// failed delete marks the controller not responding, which skips its remaining deletes,
        /// and the failures are reported once at the end.
        /// </summary>
        public async Task DeleteBadColors(ObservableCollection<VeldafenColor> masterColorList,
            KeyValuePair<VeldafenController,
                ObservableCollection<VeldafenColor>> controllerColorsKvp)
        {
            if (Utilities.ContainsNullValues(masterColorList, controllerColorsKvp.Value, controllerColorsKvp.Key))
                return;

            // Pings every non-responding controller on each call, so this controller may come back
            // before its deletes are tried.
            await _controllerCommAndData.PingNonRespondingControllersAsync();

            var unreachableControllers = new List<VeldafenController>();

            var colorsToDelete = new ObservableCollection<VeldafenColor>();
            // For example, master IDs 1 and 2 against controller IDs 1, 2 and 3 delete only 3.
            foreach (var color in controllerColorsKvp.Value)
            {
                if (masterColorList.FirstOrDefault(c => string.Equals(c.ColorId, color.ColorId)) == null)
                    colorsToDelete.Add(color);
            }

            foreach (var color in colorsToDelete)
            {
                if (!controllerColorsKvp.Key.IsResponding) continue;
                try
                {
                    await _controllerCommunicationService.DeleteColor(controllerColorsKvp.Key, color);
                }
                catch (Exception)
                {
                    controllerColorsKvp.Key.IsResponding = false;
                    unreachableControllers.Add(controllerColorsKvp.Key);
                }
            }

            try
            {
                _controllerCommAndData.AlertUserOfPossibleCommunicationErrors(unreachableControllers);
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// Adds a placeholder with the constant unused hue and saturation for each ID from 1 to
        /// colorListSize not already present, then sorts by ColorIdInt. IDs outside that range are
        /// kept. With colorListSize 250 and a master holding IDs 1 and 5, 248 placeholders are
        /// added.
        /// </summary>
        internal void PopulateUnusedControllerColors(int colorListSize)
        {
            for (var i = 1; i <= colorListSize; i++)
            {
                if (!ControllerColors.Any(c => string.Equals(c.ColorId, i.ToString())))
                {
                    var color = new VeldafenColor
                    {
                        ColorId = i.ToString(),
                        HueInt = VeldafenConstants.UnusedColorHueSaturationCombo.Item1,
                        SaturationInt = VeldafenConstants.UnusedColorHueSaturationCombo.Item2
                    };
                    ControllerColors.Add(color);
                }
            }

            // The list is replaced rather than sorted in place, which raises one property change
            // for the whole new list.
            ControllerColors =
                new ObservableCollection<VeldafenColor>(ControllerColors.OrderBy(c => c.ColorIdInt));
        }

        /// <summary>
        /// Appends IDs 251 to 260 with hue 180 and saturation 0 to the given list and returns the
        /// same instance. Existing entries with those IDs are not replaced, so a second call adds
        /// ten more.
        /// </summary>
        internal ObservableCollection<VeldafenColor> PopulateColorWheelColors(
            ObservableCollection<VeldafenColor> colors)
        {
            const int colorIdStartValueForColorWheelColors = 251;
            const int numberOfColorWheelColorPositions = 10;

            for (var i = colorIdStartValueForColorWheelColors;
                i < colorIdStartValueForColorWheelColors + numberOfColorWheelColorPositions;
                i++)
            {
                colors.Add(new VeldafenColor
                {
                    ColorId = i.ToString(),
                    HueInt = 180,
                    SaturationInt = 0
                });
            }

            return colors;
        }

        /// <summary>
        /// Compares position by position on ID, hue and saturation, so two lists holding the same
        /// colors in a different order count as different.
        /// </summary>
        private static bool AreControllerColorListsSame(IReadOnlyList<VeldafenColor> colorList1, IReadOnlyList<VeldafenColor> colorList2)
        {
            if (colorList1.Count != colorList2.Count) return false;

            for (var i = 0; i < colorList1.Count; i++)
            {
                var colorListItem1 = colorList1[i];
                var colorListItem2 = colorList2[i];

                if (colorListItem1.HueInt != colorListItem2.HueInt ||
                    colorListItem1.SaturationInt != colorListItem2.SaturationInt ||
                    colorListItem1.ColorId != colorListItem2.ColorId) return false;
            }

            return true;
        }
    }
}
