/*
 * Builds four read-only label-and-value lines for an about dialog. Each line joins a localized
 * label from the application resource dictionary with a value from the project's compiled
 * resources. All four are fixed once in the constructor, so the properties only return them and
 * never change.
 */
using System.Windows;
using ObvaTia.Frameworks;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// 关于对话框的数据源
    /// </summary>
    public class AboutDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// 版本号
        /// </summary>
        private readonly string _version;

        /// <summary>
        /// 提交ID
        /// </summary>
        private readonly string _commit;

        /// <summary>
        /// 作者
        /// </summary>
        private readonly string _author;

        /// <summary>
        /// 版权信息
        /// </summary>
        private readonly string _copyright;

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version
        {
            get { return _version; }
        }

        /// <summary>
        /// 提交ID
        /// </summary>
        public string Commit
        {
            get { return _commit; }
        }

        /// <summary>
        /// 作者
        /// </summary>
        public string Author
        {
            get { return _author; }
        }

        /// <summary>
        /// 版权信息
        /// </summary>
        public string Copyright
        {
            get { return _copyright; }
        }

        public AboutDialogViewModel()
        {
            // This needs Application.Current to be set, so it must run inside a running WPF
            // application. A missing dictionary key returns null, which interpolates as an empty
            // label. Example: label "Version" and value "1.2" give "Version :  1.2", with two
            // spaces after the colon.
            _version = $"{Application.Current.Resources["version"]} :  {Properties.Resources.app_version}";
            _commit = $"{Application.Current.Resources["commit"]} :  {Properties.Resources.app_commit}";
            _author = $"{Application.Current.Resources["author"]} :  {Properties.Resources.app_author}";
            _copyright = $"{Application.Current.Resources["copyright"]} :  {Properties.Resources.app_copyright}";
        }
    }
}
