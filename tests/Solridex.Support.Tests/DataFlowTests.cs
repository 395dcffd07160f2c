/*
 * Exercises the data-flow library: Source values feed flows built with Property, PropertyNotNull,
 * PropertyHasValue, Join, AnyTrue, CollectionPropertyFilter and ForEachItem, and commands are
 * built from flows. The nested Model raises PropertyChanged on every set, and that is what the
 * flows follow. Each test fills sources, changes models or collections, and records what the value
 * and loss callbacks given to Attach receive and what the commands' CanExecute reports, fixing the
 * order and count of notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Solridex.DataFlow;
using Xunit;

namespace Solridex.Support.Tests
{
    public class DataFlowTests
    {
        /// <summary>
        /// Setters raise PropertyChanged even when the value does not change, so flows see every
        /// assignment.
        /// </summary>
        private class Model : INotifyPropertyChanged
        {
            private string name;
            private bool? flag;
            private Model child;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name { get => name; set { name = value; Changed(nameof(Name)); } }
            public bool? Flag { get => flag; set { flag = value; Changed(nameof(Flag)); } }
            public Model Child { get => child; set { child = value; Changed(nameof(Child)); } }

            private void Changed(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [Fact]
        public void JoinedFlowFollowsBothSources()
        {
            var first = new Source<Model>();
            var second = new Source<int>();
            var seen = new List<Tuple<string, int>>();
            int lost = 0;
            FlowFactory.Join(first.Property(nameof(Model.Name), i => i.Name), second)
                .Attach(seen.Add, () => lost++);

            var model = new Model { Name = "a" };
            first.Fill(model);
            // Nothing is pushed while the second source is still empty.
            Assert.Empty(seen);

            second.Fill(1);
            model.Name = "b";
            second.Fill(2);

            // Once both sources have values, each change on either side pushes the pair of current
            // values: a with 1 when the second fills, b with 1 after the rename, b with 2 after
            // the refill.
            Assert.Equal(new[] { Tuple.Create("a", 1), Tuple.Create("b", 1), Tuple.Create("b", 2) }, seen);
            // The loss callback is not called while both sources keep their values.
            Assert.Equal(0, lost);
        }

        [Fact]
        public void CommandCanExecuteFollowsItsFlow()
        {
            var source = new Source<Model>();
            object executedWith = null;
            var command = CommandFactory.Create(
                source.PropertyHasValue(nameof(Model.Flag), i => i.Flag, true),
                (object parameter, bool value) => executedWith = parameter);
            int changes = 0;
            command.CanExecuteChanged += (sender, e) => changes++;

            var model = new Model { Flag = false };
            source.Fill(model);
            Assert.False(command.CanExecute(null));

            model.Flag = true;
            Assert.True(command.CanExecute(null));
            command.Execute("p");
            Assert.Equal("p", executedWith);

            model.Flag = null;
            Assert.False(command.CanExecute(null));
            // The two changes are the switches to true and back; filling with Flag false leaves
            // the command in the state it started in.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void CommandOfSeveralFlowsRunsOnlyWhileAllHaveValues()
        {
            var source = new Source<Model>();
            var name = source.PropertyNotNull(nameof(Model.Name), i => i.Name).IsNotNullOrEmpty();
            var count = new Source<int>();
            string ran = null;
            var command = CommandFactory.Create(name, count, (string n, int c) => ran = n + c);

            var model = new Model { Name = "x" };
            source.Fill(model);
            // Execute does nothing while count has no value, so ran stays null.
            command.Execute(null);
            Assert.Null(ran);
            Assert.False(command.CanExecute(null));

            count.Fill(3);
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal("x3", ran);

            // An empty name fails IsNotNullOrEmpty, so the command can no longer execute.
            model.Name = "";
            Assert.False(command.CanExecute(null));
        }

        [Fact]
        public void PropertyFollowsOnlyTheCurrentObjectAndReportsItsLoss()
        {
            var source = new Source<Model>();
            var names = new List<string>();
            int lost = 0;
            source.PropertyNotNull(nameof(Model.Child), i => i.Child)
                .Property(nameof(Model.Name), i => i.Name)
                .Attach(names.Add, () => lost++);

            var oldChild = new Model { Name = "old" };
            var model = new Model { Child = oldChild };
            source.Fill(model);
            model.Child = new Model { Name = "new" };
            oldChild.Name = "ignored";
            model.Child.Name = "newer";
            model.Child = null;

            // old comes at the fill, new when Child is replaced and newer from the new child; the
            // rename on the old child is not seen because the flow has moved to the current
            // object.
            Assert.Equal(new[] { "old", "new", "newer" }, names);
            // Setting Child to null makes PropertyNotNull lose its value, which is reported once.
            Assert.Equal(1, lost);
        }

        [Fact]
        public void AnyTrueIsTrueWhileAnyFlowWithAValueIsTrue()
        {
            var first = new Source<Model>();
            var second = new Source<Model>();
            var values = new List<bool>();
            FlowFactory.AnyTrue(
                    first.PropertyHasValue(nameof(Model.Flag), i => i.Flag),
                    second.PropertyHasValue(nameof(Model.Flag), i => i.Flag))
                .Attach(values.Add, () => { });

            var a = new Model { Flag = false };
            first.Fill(a);
            var b = new Model { Flag = true };
            second.Fill(b);
            b.Flag = false;
            a.Flag = true;

            // Traced: a fills with false, giving false; b fills with true, giving true; b turns
            // false while a is still false, giving false; a turns true, giving true.
            Assert.Equal(new[] { false, true, false, true }, values);
        }

        [Fact]
        public void CollectionPropertyFilterFollowsItemsAndTheirProperty()
        {
            var rows = new ObservableCollection<Model> { new Model { Name = "a" }, new Model { Name = "b" } };
            var source = new Source<ObservableCollection<Model>>();
            var command = CommandFactory.Create(
                source.CollectionPropertyFilter(nameof(Model.Flag), i => i.Flag == true, i => i.Name),
                (IEnumerable<string> names) => { });
            source.Fill(rows);
            Assert.False(command.CanExecute(null));

            rows[1].Flag = true;
            Assert.True(command.CanExecute(null));

            // Removing the only flagged item takes the command back to unable.
            rows.RemoveAt(1);
            Assert.False(command.CanExecute(null));

            var added = new Model { Name = "c" };
            rows.Add(added);
            // An item added after the fill is followed as well: flagging it afterwards is noticed.
            added.Flag = true;
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void ForEachItemGivesEachItemAFlowThatEndsWhenItLeaves()
        {
            var items = new ObservableCollection<Model> { new Model { Name = "a" } };
            var source = new Source<ObservableCollection<Model>>();
            var shown = new List<string>();
            var gone = new List<string>();
            source.CollectionChanged().ForEachItem(
                (IFlow<Model> item) =>
                {
                    string name = null;
                    // name is kept in the closure so the loss callback can report which item left.
                    item.Attach(i => shown.Add(name = i.Name), () => gone.Add(name));
                },
                i => i.FirstOrDefault());
            source.Fill(items);

            items.Add(new Model { Name = "b" });
            items.RemoveAt(0);

            // a is shown at the fill and b when added; removing a ends a's flow and only a is
            // reported gone.
            Assert.Equal(new[] { "a", "b" }, shown);
            Assert.Equal(new[] { "a" }, gone);
        }
    }
}
