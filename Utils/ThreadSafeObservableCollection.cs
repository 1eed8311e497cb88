/*
 * Overrides every mutation hook of ObservableCollection, so the base change and the
 * CollectionChanged and PropertyChanged events it raises always run on the UI thread through
 * UIAction.Run.
 */
using System.Collections.ObjectModel;

namespace Utils
{
    /// <summary>
    /// 可在任意线程修改的集合：修改同步地在界面线程上完成，返回时内容已更新。
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            // Run blocks until the insert is done, so a caller that reads Count right after Add
            // already sees the new item.
            UIAction.Run(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            UIAction.Run(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            UIAction.Run(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            UIAction.Run(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            UIAction.Run(() => base.ClearItems());
        }
    }
}
