namespace Highscores2
{
  /// <summary>
  /// Represents the method to call when events that require 
  /// notification of a message occur.
  /// </summary>
  public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
