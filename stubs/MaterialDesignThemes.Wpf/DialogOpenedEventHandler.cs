// Stand-in for MaterialDesignThemes (not served here): the handler called when a dialog opens.
namespace MaterialDesignThemes.Wpf;

public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);
