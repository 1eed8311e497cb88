/*
 * Contract shared by tab items: a name, a selection flag and an unsaved-change flag.
 */
namespace TubeMarking.ViewModels
{
    /// <summary>
    /// 标签页项：首页或文档。
    /// </summary>
    public interface ITabItemViewModel
    {
        string Name { get; set; }

        bool IsSelected { get; set; }

        bool IsChanged { get; set; }
    }
}
