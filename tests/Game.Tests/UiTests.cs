using System.Collections.Generic;
using System.Linq;
using EVLAVIK;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The EVLAVIK models and views as the first commit's UI models drive them.</summary>
    public class UiTests
    {
        public UiTests() => EngineLoop.Reset();

        [Fact]
        public void RobotInfoPropertyReachesListenerAndShowHideDrivesItsView()
        {
            var model = ModelManager.Instance.GetModel<RobotInfoBoxModel>();
            var changed = new List<string>();
            model.propertyChanged += (m, name) => changed.Add(name);
            model.Discription = "DJ";
            Assert.Equal("Discription", changed.Single());
            Assert.Equal("DJ", model.Properties["Discription"]);

            model.ShowHide = true;
            View view = ViewManager.Instance.GetView<RobotInfoBoxModel>();
            Assert.False(view.IsShowing());
            EngineLoop.Step(0.1f);
            Assert.True(view.IsShowing());
            model.Hide();
            Assert.False(view.IsShowing());
        }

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
            Assert.True(model.confirmButton && model.cancelButton);
            Assert.False(model.closeButton || model.CustomButton);
            Assert.True(ViewManager.Instance.GetView("DialogBoxModel").IsShowing());

            model.ConfirmAction();
            model.ConfirmAction();
            Assert.Equal(1, ok);
            Assert.False(ViewManager.Instance.GetView<DialogBoxModel>().IsShowing());
            Assert.Equal(new[] { "shown DialogBoxModel", "hidden DialogBoxModel" }, events);
            ViewManager.Instance.ViewShown -= shown;
            ViewManager.Instance.ViewHidden -= hidden;
        }

        [Fact]
        public void NotificationHistoryListTellsOfAddedItems()
        {
            var model = ModelManager.Instance.GetModel<NotificationHistoryBoxModel>();
            model.Items = new ListModel();
            var added = new List<IModel>();
            model.Items.elementAdded += added.Add;
            var first = new HistoryItemModel { Text = "a" };
            model.Items.Add(first);
            model.Items.Add(new HistoryItemModel { Text = "b" });
            model.Items.Remove(first);
            Assert.Equal(2, added.Count);
            Assert.Equal(new[] { "b" }, model.Items.Cast<HistoryItemModel>().Select(i => i.Text));
            Assert.Equal(1, model.Items.Count);
        }
    }
}
