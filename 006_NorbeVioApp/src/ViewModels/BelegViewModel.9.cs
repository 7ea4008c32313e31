using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NorbeVio.App.Dialogs;
using NorbeVio.App.Services;
using NorbeVio.Domain;
using NorbeVio.Druck;

namespace NorbeVio.App.ViewModels;

public partial class BelegViewModel : SeiteViewModel
{
}
