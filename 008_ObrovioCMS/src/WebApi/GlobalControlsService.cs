/*
 * Builds the API view of global controls for one language, either as a flat dictionary keyed by
 * control name or as a tree of root controls with nested Children. Both shapes read the same list
 * from the shared GlobalControls singleton and look up each control's value for the requested
 * language. When a control has no value for that language, its value fields are left null, but its
 * structural fields (Id, Order, ParentId, IsContainer) are still filled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.GlobalControls;
using Obrovio.CMS.Templates;
using Obrovio.CMS.WebApi.Model;
using Obrovio.Common;

namespace Obrovio.CMS.WebApi
{
    internal class GlobalControlsService
    {
        public IDictionary GetGlobalControls(int languageId, bool? flat)
        {
            IDictionary result;
            // A null or false flat argument selects the tree shape, so only an explicit true gives
            // the flat shape.
            if (!flat.HasValue || !flat.Value)
            {
                result = GetTree(languageId);
            }
            else
            {
                // ToDictionary throws if two controls share a Name. In the flat shape, containers
                // report ControlType.None, and a missing Id becomes 0.
                result = Singleton<GlobalControls.GlobalControls>.Instance.GetControlsForApi()
                    .ToDictionary(gc => gc.Name,
                        gc =>
                        {
                            gc.LanguageValues.TryGetValue(languageId, out GlobalControlValue gcv);
                            return new GlobalControlModel
                            {
                                Date = gcv?.Date,
                                Ident = gcv?.Ident,
                                MetaData = gcv?.MetaData,
                                State = gcv?.State,
                                Text = gcv?.Text,
                                Value = gcv?.Value,
                                ControlType = (byte)(gc.IsContainer ? ControlType.None : gc.ControlType),
                                Id = gc.Id.GetValueOrDefault(),
                                IsContainer = gc.IsContainer,
                                Order = gc.Order,
                                ParentId = gc.ParentId
                            };
                        });
            }

            return result;
        }

        private IDictionary GetTree(int languageId)
        {
            var globalControls = Singleton<GlobalControls.GlobalControls>.Instance.GetControlsForApi();

            // Roots are the controls whose ParentId is null, zero or negative. Two roots with the
            // same Name make ToDictionary throw.
            var result =
                globalControls.Where(gc => gc.ParentId.GetValueOrDefault() <= 0)
                    .ToDictionary(gc => gc.Name, gc => GetGlobalControlModel(languageId, gc));

            // Only each model's Children is changed here, not the dictionary itself, so changing
            // it while enumerating the dictionary is allowed.
            foreach (var kvp in result)
            {
                FillChildren(kvp.Value, globalControls, languageId);
            }

            return result;
        }

        /// <summary>
        /// Unlike the flat shape, this maps ControlType directly, even for containers.
        /// </summary>
        private static GlobalControlWithChildrenModel GetGlobalControlModel(int languageId, GlobalControl gc)
        {
            gc.LanguageValues.TryGetValue(languageId, out GlobalControlValue gcv);

            return new GlobalControlWithChildrenModel
            {
                Date = gcv?.Date,
                Ident = gcv?.Ident,
                MetaData = gcv?.MetaData,
                State = gcv?.State,
                Text = gcv?.Text,
                Value = gcv?.Value,
                ControlType = (byte)gc.ControlType,
                Id = gc.Id.GetValueOrDefault(),
                IsContainer = gc.IsContainer,
                Order = gc.Order,
                ParentId = gc.ParentId
            };
        }

        private void FillChildren(GlobalControlWithChildrenModel globalControlModel, List<GlobalControl> globalControls,
            int languageId)
        {
            // A child matches when its ParentId equals the model's Id. A null ParentId never
            // equals an int Id, so such controls are never attached as children.
            var childGcs = globalControls.Where(gc => gc.ParentId == globalControlModel.Id);

            foreach (var gc in childGcs)
            {
                var gcModel = GetGlobalControlModel(languageId, gc);
                globalControlModel.Children[gc.Name] = gcModel;
                // The recursion is depth-first. Each level scans the whole list again, so the
                // total work grows with the number of nodes times the list length.
                FillChildren(gcModel, globalControls, languageId);
            }
        }
    }
}
