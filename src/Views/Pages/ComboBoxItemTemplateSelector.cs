/*
 * Lets a ComboBox use one template for its closed selection box and another for the entries in its
 * drop-down list. WPF calls SelectTemplate for each item it displays, and the choice depends only
 * on the container, never on the item.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObvaTia.Views.Pages
{
    /// <summary>
    /// 下拉框条目样式选择器
    /// </summary>
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 选择框的样式
        /// </summary>
        public DataTemplate SelectedItemTemplate { get; set; }

        /// <summary>
        /// 列表条目的样式
        /// </summary>
        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// 选择样式
        /// </summary>
        /// <param name="item">条目</param>
        /// <param name="container">容器</param>
        /// <returns>样式</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            bool isSelectionBox = false;
            // Content shown in the closed box is hosted inside the ComboBox's own control
            // template, so its TemplatedParent is the ComboBox. Drop-down item containers do not
            // meet this test.
            if (container is System.Windows.FrameworkElement fe)
            {
                if (fe.TemplatedParent is ComboBox)
                {
                    isSelectionBox = true;
                }
            }
            if (isSelectionBox)
            {
                return SelectedItemTemplate;
            }
            // A null container or one that is not a FrameworkElement also falls through to the
            // list template.
            return ItemTemplate;
        }
    }
}
