/*
 * Plain home-page tab item whose three auto-properties fulfil ITabItemViewModel without raising
 * change notifications.
 */
using TubeMarking.Models;
using Utils;
using Utils.MVVM;

namespace TubeMarking.ViewModels
{
    /// <summary>
    /// 首页
    /// </summary>
    public class HomeViewModel : ITabItemViewModel
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public bool IsChanged { get; set; }
    }
}
