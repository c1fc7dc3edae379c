/*
 * After a Boolean reset task, clears the GlobalFGChangesNetFilter setting, refreshes the privacy
 * score and passes the task's result through.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using Microsoft.Win32;

using MileZa.ModelHelper;
using MileZa.Models;

namespace MileZa
{ 
    /// <summary>
    /// Interaction logic for MIDALINDashboard.xaml
    /// </summary>
    public partial class MIDALINDashboard : Window, INotifyPropertyChanged
    {
        private bool UpdatePrivacyScoreAfterNetFilterReset(Task<bool> prev)
        {
            configKeyHelper.Update("GlobalFGChangesNetFilter", "false");
            this.PrivacyScoreValue = Convert.ToString(midalinHelper.GetPrivacyScore());
            // Result blocks until prev completes; if prev faulted, it rethrows the error wrapped
            // in an AggregateException.
            return prev.Result;
     
        }
    }
}
