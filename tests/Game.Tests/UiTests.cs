/*
 * Drives the EVLAVIK dialog flow end to end. ShowDialog fills the DialogBoxModel that ModelManager
 * hands out and shows its view, and ViewManager's shown and hidden events are recorded by model
 * type name. The handlers are attached to the ViewManager.Instance singleton, so the test detaches
 * them at the end.
 */
using System.Collections.Generic;
using EVLAVIK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The EVLAVIK models and views as the first commit's UI models drive them.</summary>
    public class UiTests
    {
        /// <summary>
        /// Each test starts from a reset engine loop.
        /// </summary>
        public UiTests() => EngineLoop.Reset();

        [Fact]
        public void OkCancelDialogShowsItsViewRunsOkOnceAndHides()
        {
            var events = new List<string>();
            System.Action<View, DictionaryModel> shown = (v, m) => events.Add("shown " + m.GetType().Name);
            System.Action<View, DictionaryModel> hidden = (v, m) => events.Add("hidden " + m.GetType().Name);
            ViewManager.Instance.ViewShown += shown;
            ViewManager.Instance.ViewHidden += hidden;
            int ok = 0;
            DialogBoxModel.ShowDialog("Title", "Content", "", DialogBoxModel.Buttons.OkCancel, null, () => ok++);
            var model = ModelManager.Instance.GetModel<DialogBoxModel>();
            // OkCancel sets only the confirm and cancel flags.
            Assert.True(model.confirmButton && model.cancelButton);
            Assert.False(model.closeButton || model.CustomButton);
            Assert.True(ViewManager.Instance.GetView("DialogBoxModel").IsShowing());

            model.ConfirmAction();
            // A second confirm after the dialog has hidden must not run the handler again, so ok
            // stays 1.
            model.ConfirmAction();
            Assert.Equal(1, ok);
            Assert.False(ViewManager.Instance.GetView<DialogBoxModel>().IsShowing());
            Assert.Equal(new[] { "shown DialogBoxModel", "hidden DialogBoxModel" }, events);

            // A dialog closed with its close button leaves no confirm handler for the next one.
            DialogBoxModel.ShowDialog("Title", "Content", "", DialogBoxModel.Buttons.Close | DialogBoxModel.Buttons.Confirm, null, () => ok += 10);
            // The same model object serves each later ShowDialog, so the reference taken earlier
            // drives the new dialogs.
            model.CloseAction();
            DialogBoxModel.ShowDialog("Title", "Content", "", DialogBoxModel.Buttons.OK, null, () => ok++);
            model.ConfirmAction();
            // Worked: 1 from the first dialog plus 1 from the last; the +10 handler of the closed
            // dialog never runs.
            Assert.Equal(2, ok);
            ViewManager.Instance.ViewShown -= shown;
            ViewManager.Instance.ViewHidden -= hidden;
        }
    }
}
