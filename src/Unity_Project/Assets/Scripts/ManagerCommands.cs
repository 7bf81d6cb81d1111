/*
 * Keeps the editor's undo and redo history, turns plain-text control lines into calls on the
 * mixer, media player, animation, dolly and actor systems, and offers playback helpers that act at
 * once and post a status message. Each nested Command subclass saves what it needs to restore in
 * its constructor, names itself and runs DoCommand at once. The caller then passes it to
 * AddCommand, which records it unless Cancelled is set. Undo and Redo move HistoryIndex and call
 * UndoCommand or DoCommand, so DoCommand runs again on every redo. Initialize must run first,
 * since it creates the history list.
 */
using System.Collections.Generic;
using UnityEngine;
using TalteTix;
using System;
using System.Globalization;
using UnityEngine.UI;


/// <summary>
/// Command constructors locate their manager with FindObjectOfType, so the history they report into
/// belongs to whichever instance of this class that search returns.
/// </summary>
public class ManagerCommands : Manager
{
    /// <summary>
    /// Commands in the order they were applied; entries after HistoryIndex are ones that were
    /// undone and can still be redone. It stays null until Initialize runs, so AddCommand, Undo and
    /// Redo depend on Initialize having been called.
    /// </summary>
    public List<Command> CommandHistory { get; internal set; }
    /// <summary>
    /// Backing store for HistoryIndex; inside this class only the property setter writes it, so
    /// every change goes through the event.
    /// </summary>
    private int historyIndex;
    /// <summary>
    /// Position of the last applied command in CommandHistory, or -1 when nothing can be undone.
    /// Undo reverts the entry at this index and then lowers it; Redo raises it first and reapplies
    /// the entry it now points at.
    /// </summary>
    public int HistoryIndex
    {
        get => historyIndex;
        internal set
        {
            historyIndex = value;
            // The event fires on every assignment, including one that leaves the value unchanged,
            // and passes null event data, so listeners have to re-read HistoryIndex and
            // CommandHistory instead of relying on the arguments.
            HistoryIndexChanged?.Invoke(this, null);
        }
    }
    /// <summary>
    /// Raised after each write to HistoryIndex, which happens in Initialize, AddCommand, Undo, Redo
    /// and ClearHistory.
    /// </summary>
    public event EventHandler HistoryIndexChanged;

    /// <summary>
    /// ProcessCommandActor writes the found actor's name and index into this label before it looks
    /// at the Animator, so a reference is needed whenever actor lines are processed.
    /// </summary>
    public Text texteu;
    public Canvas AiGen;

    #region Intialize

    /// <summary>
    /// Resolves the other manager references first, because the playback helpers, the text parsers
    /// and every Command reach those managers through this instance. The empty history and index -1
    /// are set before Initialized, so anything waiting on the flag finds a usable list. Assigning
    /// HistoryIndex here already raises HistoryIndexChanged once.
    /// </summary>
    public override void Initialize()
    {
        FindManagers();

        CommandHistory = new List<Command>();
        HistoryIndex = -1;

        Initialized = true;
    }

    #endregion

    #region Command

    /// <summary>
    /// Records a command that has already run, since every Command calls DoCommand from its own
    /// constructor. Any redo entries after HistoryIndex are discarded first, then the command is
    /// appended unless it reports Cancelled. Example: five entries and HistoryIndex 2 after two
    /// undos; a new command removes entries 3 and 4, is stored at 3, and HistoryIndex becomes 3. T
    /// is turned into a Command with an as-cast, so the argument is expected to be a Command.
    /// </summary>
    public void AddCommand<T>(T command)
    {
        // With HistoryIndex at the last entry, the range to remove is empty. With HistoryIndex -1
        // and a non-empty list, the whole history is removed, because every entry in it was
        // undone.
        if (CommandHistory.Count > 0 && HistoryIndex <= CommandHistory.Count - 1)
        {
            // The start is HistoryIndex + 1 and the count is whatever lies after it: Count 5 and
            // index 2 give RemoveRange(3, 2).
            CommandHistory.RemoveRange(HistoryIndex + 1, CommandHistory.Count - (HistoryIndex + 1));
        }
        // A command sets Cancelled when its constructor or DoCommand refused the action, for
        // example because of a licence limit or a missing item. Such a command never reaches the
        // history, so Undo cannot target it.
        if (!(command as Command).Cancelled)
        {
            CommandHistory.Add(command as Command);
            // Points the index at the entry just added, which also raises HistoryIndexChanged.
            HistoryIndex = CommandHistory.Count - 1;
        }
        else
        {
            // The true flag marks this as an error-style status message, the same flag
            // ProcessCommandError uses for parse failures.
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Command cancelled", true);
        }
    }

    /// <summary>
    /// Reverts the command at HistoryIndex, then steps back one. Example: two entries at index 1;
    /// the first Undo reverts entry 1 and leaves 0, the second reverts entry 0 and leaves -1, and a
    /// third does nothing.
    /// </summary>
    public void Undo()
    {
        if (HistoryIndex > -1)
        {
            // UndoCommand runs before the index changes, so listeners to HistoryIndexChanged see
            // the state after the revert.
            CommandHistory[HistoryIndex].UndoCommand();
            HistoryIndex--;
        }
    }
    /// <summary>
    /// Reapplies the next undone command: the index is raised first, then DoCommand runs on the
    /// entry it now names. Example: three entries at index 0; Redo moves to 1 and reruns entry 1.
    /// When HistoryIndex is already the last entry, there is nothing to redo. Several creating
    /// commands below store the id from their first run so that this rerun rebuilds the same item.
    /// </summary>
    public void Redo()
    {
        if (HistoryIndex < CommandHistory.Count - 1)
        {
            HistoryIndex++;
            CommandHistory[HistoryIndex].DoCommand();
        }
    }
    /// <summary>
    /// Forgets every command without undoing any of them, so the current scene state is kept and
    /// becomes the new starting point. The index returns to -1 and listeners are notified.
    /// </summary>
    public void ClearHistory()
    {
        CommandHistory.Clear();
        HistoryIndex = -1;
    }

    #endregion

    #region Save project

    /// <summary>
    /// A project flagged as temporary is not saved here; the window named "FileWindow" is opened
    /// instead. Any other project is saved in place through ManagerProject.
    /// </summary>
    public void SaveProject()
    {
        if (ManagerProject.DataProject.TempProject)
        {
            ManagerUI.OpenWindow("FileWindow");
        }
        else
        {
            // The empty lambda means nothing runs after the save finishes; the meaning of the
            // false argument is defined by ManagerProject.SaveProject.
            ManagerProject.SaveProject(() => { }, false);
        }
    }

    #endregion

    #region OSC Commands


    /// <summary>
    /// Entry point for text command lines. The raw line is echoed to the status display. A line
    /// holding newlines is then split, and each piece is fed back into this method; a single line
    /// is scanned for every known keyword instead. Keywords are found anywhere in the line by a
    /// case-sensitive IndexOf, not only at its start. Each keyword that is present runs its
    /// handler, in the fixed order setpreview, dotransition, mediaplayer, animation, dolly, actor.
    /// </summary>
    public void ProcessCommandLine(string commandLine)
    {
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage(commandLine, false);

        // Null and empty lines stop here after the echo; nothing is parsed.
        if (commandLine != null && commandLine != string.Empty)
        {
            
            // CHECK IF SEVERAL COMMANDS
            if (commandLine.Contains("\n"))
            {
                // Split loop state: commandStartIndex is where the current piece begins, and
                // commandEndIndex, despite its name, is the length of that piece, because it is
                // passed as Substring's second argument. Trace for "a\nbc": the first piece is
                // start 0, length 1, giving "a". The start then moves to 2; no newline follows, so
                // the length becomes 4 - 2 = 2 and "bc" is processed. The start then moves to 5,
                // past the end, the length becomes 0 and the loop stops.
                int commandStartIndex = 0;
                // The first piece runs from index 0 up to, but not including, the first newline.
                int commandEndIndex = commandLine.IndexOf("\n");

                do
                {
                    // Substring takes a start and a length here, so the piece never includes the
                    // newline that ends it.
                    string command = commandLine.Substring(commandStartIndex, commandEndIndex);

                    // Each piece goes through the whole method again, so it is echoed on its own
                    // and can itself carry several keywords.
                    ProcessCommandLine(command);
                    // Skips past the piece and the single newline character that followed it.
                    commandStartIndex += command.Length + 1;

                    // Another newline lies after the new start, so the next piece ends just before
                    // it and its length is that newline's position minus the start.
                    if (commandStartIndex < commandLine.Length && commandLine.IndexOf("\n", commandStartIndex) > -1)
                    {
                        commandEndIndex = commandLine.IndexOf("\n", commandStartIndex) - commandStartIndex;
                    }
                    else if (commandStartIndex < commandLine.Length)
                    {
                        // Text remains but no newline follows, so the last piece runs to the end
                        // of the line.
                        commandEndIndex = commandLine.Length - commandStartIndex;
                    }
                    else
                    {
                        // Nothing remains after the last newline; a zero length ends the do-while
                        // loop.
                        commandEndIndex = 0;
                    }

                } while (commandEndIndex > 0);
                
            }
            else
            {
                // SETPREVIEW
                string commandString = "setpreview: ";
                // Position of the keyword, or -1 when it is absent. The parameter list starts
                // right after the keyword and its space: for "setpreview: 1 input 2", the keyword
                // is at 0 and the parameters start at 12, where "1" begins.
                int paramsInd = commandLine.IndexOf(commandString);
                if (paramsInd > -1)
                {
                    // The full line is passed along with the offset so that GetParameters can also
                    // find where a following keyword begins.
                    ProcessCommandSetPreview(commandLine, paramsInd + commandString.Length);
                }

                // DOTRANSITION
                commandString = "dotransition: ";
                // "dotransition: " is 14 characters long, so its parameters start 14 characters
                // after the keyword position.
                paramsInd = commandLine.IndexOf(commandString);
                if (paramsInd > -1)
                {
                    ProcessCommandDoTransition(commandLine, paramsInd + commandString.Length);
                }

                // MEDIAPLAYER
                commandString = "mediaplayer: ";
                // "mediaplayer: " is 13 characters long; its first parameter is the player index.
                paramsInd = commandLine.IndexOf(commandString);
                if (paramsInd > -1)
                {
                    ProcessCommandMediaPlayer(commandLine, paramsInd + commandString.Length);
                }

                // ANIMATION
                commandString = "animation: ";
                // "animation: " is 11 characters long; its first parameter is the animation index.
                paramsInd = commandLine.IndexOf(commandString);
                if (paramsInd > -1)
                {
                    ProcessCommandAnimation(commandLine, paramsInd + commandString.Length);
                }

                // DOLLY
                commandString = "dolly: ";
                // "dolly: " is 7 characters long; its first parameter is the dolly index.
                paramsInd = commandLine.IndexOf(commandString);
                if (paramsInd > -1)
                {
                    ProcessCommandDolly(commandLine, paramsInd + commandString.Length);
                }

                // ACTOR
                commandString = "actor: ";
                // "actor: " is 7 characters long; its first parameter is the number appended to
                // "Actor" to find the scene object.
                paramsInd = commandLine.IndexOf(commandString);
                if (paramsInd > -1)
                {
                    ProcessCommandActor(commandLine, paramsInd + commandString.Length);
                }
            }
        }
    }

    /// <summary>
    /// Splits the space-separated tokens that follow a keyword. The list ends at the end of the
    /// line. When another "word: " appears later, it ends at the last space before that word, so a
    /// second keyword on the same line is not read as parameters of the first. Trace for
    /// "dotransition: fade 1 mediaplayer: 0 play" from index 14: the next ": " is at 32 and the
    /// last space before it is at 20, so len is 6 and the result is ["fade", "1"]. Nothing after
    /// the keyword gives an empty list.
    /// </summary>
    List<string> GetParameters(string commandLine, int parametersIndex)
    {
        List<string> parameters = new List<string>();

        int len;
        // Looks for the separator of a later keyword anywhere after the start of the parameters.
        int paramsEndIndex = commandLine.IndexOf(": ", parametersIndex);

        if (paramsEndIndex > -1)
        {
            // The length runs up to the space in front of the later keyword's name; that space
            // itself is left out.
            len = commandLine.LastIndexOf(" ", paramsEndIndex) - parametersIndex;
        }
        else
        {
            // No later keyword, so every remaining character of the line belongs to this command.
            len = commandLine.Length - parametersIndex;
        }

        // A zero or negative length, as with a keyword at the very end of the line, gives an empty
        // list. Each handler then falls back to its defaults or reports an error.
        if (len > 0)
        {
            // i is the start of the current token and len is the number of characters still to
            // read from i.
            int i = parametersIndex;
            do
            {
                // The search is limited to the remaining len characters, so it never reaches a
                // space that belongs to a following keyword's text.
                int ind = commandLine.IndexOf(" ", i, len);
                string param;
                if (ind > -1)
                {
                    // The token runs up to the space, and the next token starts just after it. Two
                    // spaces in a row produce an empty token.
                    param = commandLine.Substring(i, ind - i);
                    i = ind + 1;
                }
                else
                {
                    // No space is left in range, so the rest of the span is the final token.
                    param = commandLine.Substring(i, len);
                }
                // Consumes the token and the space after it. Trace for "1 input 2" with len 9:
                // after "1" len is 7, after "input" it is 1, and after the final "2" it drops to
                // -1, which ends the loop with three tokens.
                len -= param.Length + 1;

                parameters.Add(param);
            } while (i > 0 && len > 0);
        }
        return parameters;
    }

    /// <summary>
    /// Handles "setpreview: [mixer] &lt;source type&gt; [number] [trigger &lt;index&gt;]". A first
    /// token that is an integer selects a mixer; otherwise the overload without a mixer id is used.
    /// The source type is the first keyword found in the order input, mediaplayer, virtualcamera,
    /// mixer, wherever it sits in the list, and the source number is the token right after it.
    /// Example: "setpreview: 2 input 3 trigger 1" calls SetPreview(2, Input, 3, 1), and
    /// "setpreview: mediaplayer 1" calls SetPreview(MediaPlayer, 1, -1).
    /// </summary>
    void ProcessCommandSetPreview(string commandLine, int parametersIndex)
    {
        List<string> parameters = GetParameters(commandLine, parametersIndex);

        int setMixerId = -1;
        if (parameters.Count > 0)
        {
            // TryParse leaves 0 in the out value on failure, so it is set back to -1, which means
            // no mixer was given.
            if (!int.TryParse(parameters[0], out setMixerId)) setMixerId = -1;
        }

        //Source type

        DataMixer.SourceTypes sourceType;
        // FindIndex compares whole tokens exactly, so "Input" or "input2" does not count as a
        // source type.
        int parameterIndex = parameters.FindIndex(parameter => parameter == "input");
        if (parameterIndex > -1)
        {
            sourceType = DataMixer.SourceTypes.Input;
        }
        else
        {
            parameterIndex = parameters.FindIndex(parameter => parameter == "mediaplayer");
            if (parameterIndex > -1)
            {
                sourceType = DataMixer.SourceTypes.MediaPlayer;
            }
            else
            {
                parameterIndex = parameters.FindIndex(parameter => parameter == "virtualcamera");
                if (parameterIndex > -1)
                {
                    sourceType = DataMixer.SourceTypes.VirtualCamera;
                }
                else
                {
                    parameterIndex = parameters.FindIndex(parameter => parameter == "mixer");
                    if (parameterIndex > -1)
                    {
                        sourceType = DataMixer.SourceTypes.Mixer;
                    }
                    else
                    {
                        // No recognised source type, so the line is reported and nothing changes.
                        ProcessCommandError("PREVIEW - Failed to parse source type");
                        return;
                    }
                }
            }
        }

        //Source number
        int sourceNumber = 0;
        // When the type keyword is the last token, the number stays 0. A token that is present but
        // not an integer is reported as an error.
        if (parameterIndex + 1 < parameters.Count)
        {
            if (int.TryParse(parameters[parameterIndex + 1], out sourceNumber) == false)
            {
                ProcessCommandError("PREVIEW - Failed to parse source number");
                return;
            }
        }

        //Trigger index
        int triggerIndex = -1;
        // The trigger index is optional and stays -1 when the word is absent. When the word is
        // present, an integer has to follow it.
        parameterIndex = parameters.FindIndex(parameter => parameter == "trigger");
        if (parameterIndex > -1)
        {
            if (parameterIndex + 1 >= parameters.Count || int.TryParse(parameters[parameterIndex + 1], out triggerIndex) == false)
            {
                ProcessCommandError("dotransition - failed to parse trigger index");
                return;
            }
        }

        // A mixer id of -1 from the first token selects the overload without a mixer id.
        if (setMixerId > -1)
        {
            ManagerMixers.SetPreview(setMixerId, sourceType, sourceNumber, triggerIndex);
        }
        else
        {
            ManagerMixers.SetPreview(sourceType, sourceNumber, triggerIndex);
        }
    }
    /// <summary>
    /// Handles "dotransition: [mixer] [fade &lt;duration&gt;]". Without a usable fade pair, the
    /// transition is a cut with duration 0. The word fade only counts when another token follows
    /// it, so a trailing "fade" still gives a cut. Example: "dotransition: 1 fade 0,5" calls
    /// DoTransition(1, Fade, 0.5).
    /// </summary>
    void ProcessCommandDoTransition(string commandLine, int parametersIndex)
    {
        List<string> parameters = GetParameters(commandLine, parametersIndex);

        int doTransitionMixerId = -1;
        if (parameters.Count > 0)
        {
            // A first token that is not a number, such as "fade", falls back to -1 and the default
            // mixer.
            if (!int.TryParse(parameters[0], out doTransitionMixerId)) doTransitionMixerId = -1;
        }

        //Transition type
        DataMixer.TransitionTypes transitionType = DataMixer.TransitionTypes.Cut;
        float duration = 0;
        int parameterIndex = parameters.FindIndex(parameter => parameter == "fade");
        if (parameterIndex > -1 && parameterIndex < parameters.Count - 1)
        {
            // The duration accepts a comma or a dot as decimal separator. The comma is replaced
            // and the text is parsed with the invariant culture, so "1,5" and "1.5" both give 1.5
            // whatever the machine's locale.
            transitionType = DataMixer.TransitionTypes.Fade;
            //Parsing duration
            if (float.TryParse(parameters[parameterIndex + 1].Replace(",","."), NumberStyles.Float, CultureInfo.InvariantCulture, out duration) == false)
            {
                ProcessCommandError("dotransition - failed to parse duration");
                return;
            }
        }

        if (doTransitionMixerId > -1)
        {
            ManagerMixers.DoTransition(doTransitionMixerId, transitionType, duration);
        }
        else
        {
            ManagerMixers.DoTransition(transitionType, duration);
        }

    }

    /// <summary>
    /// Handles "mediaplayer: &lt;index&gt; &lt;action&gt; [value]". The integer index goes to
    /// ManagerMediaPlayers' integer overloads. It defaults to 0 only when there are no tokens, and
    /// then no action runs either. The actions play, playfrombeginning, pause, previous and next
    /// take no value; seek takes a time and playclip takes a clip number. Example: "mediaplayer: 1
    /// seek 12,5" calls MediaPlayerSeek(1, 12.5).
    /// </summary>
    void ProcessCommandMediaPlayer(string commandLine, int parametersIndex)
    {
        List<string> parameters = GetParameters(commandLine, parametersIndex);

        int mediaPlayerId = 0;
        // A first token that is present but not numeric stops the command before any action.
        if (parameters.Count > 0 && !int.TryParse(parameters[0], out mediaPlayerId))
        {
            ProcessCommandError("MEDIAPLAYER - Failed to parse media player index");
            return;
        }
        
        if (parameters.Count > 1)
        {
            // The switch matches action names exactly and case-sensitively.
            switch (parameters[1])
            {
                case "play":
                    ManagerMediaPlayers.MediaPlayerPlay(mediaPlayerId);
                    break;
                case "playfrombeginning":
                    ManagerMediaPlayers.MediaPlayerPlayFromBeginning(mediaPlayerId);
                    break;
                case "pause":
                    ManagerMediaPlayers.MediaPlayerPause(mediaPlayerId);
                    break;
                case "previous":
                    ManagerMediaPlayers.MediaPlayerPrevious(mediaPlayerId);
                    break;
                case "next":
                    ManagerMediaPlayers.MediaPlayerNext(mediaPlayerId);
                    break;
                case "seek":
                    // A seek without a time token does nothing and reports nothing; when the token
                    // is there, it has to parse as a float.
                    if (parameters.Count > 2)
                    {
                        float seekTime;
                        // Uses the same comma-or-dot handling as the transition duration.
                        if (float.TryParse(parameters[2].Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out seekTime))
                        {
                            ManagerMediaPlayers.MediaPlayerSeek(mediaPlayerId, seekTime);
                        }
                        else
                        {
                            ProcessCommandError("MEDIAPLAYER - failed to parse time");
                            return;
                        }
                    }
                    break;
                case "playclip":
                    // A playclip without a clip number likewise does nothing; a value that is not
                    // an integer is reported.
                    if (parameters.Count > 2)
                    {
                        int clipNumber;
                        if (int.TryParse(parameters[2], out clipNumber))
                        {
                            ManagerMediaPlayers.MediaPlayerPlayClip(mediaPlayerId, clipNumber);
                        }
                        else
                        {
                            ProcessCommandError("MEDIAPLAYER - failed to parse clip number");
                            return;
                        }
                    }
                    break;
                default:
                    {
                        // Any other action word, including a misspelt one, is reported as an
                        // error.
                        ProcessCommandError("MEDIAPLAYER - failed to parse media player action");
                        return;
                    }
            }                
        }
    }

    /// <summary>
    /// Handles "animation: &lt;index&gt; &lt;action&gt; [time]" the same way as media players, with
    /// an extra stop action and no playclip. Example: "animation: 0 seek 2.25" calls
    /// AnimationSeek(0, 2.25). These integer overloads of ManagerAnimations differ from the
    /// Guid-based helpers further down.
    /// </summary>
    void ProcessCommandAnimation(string commandLine, int parametersIndex)
    {

        List<string> parameters = GetParameters(commandLine, parametersIndex);

        int animationId = 0;
        if (parameters.Count > 0 && !int.TryParse(parameters[0], out animationId))
        {
            ProcessCommandError("ANIMATION - Failed to parse animation number");
            return;
        }

        if (parameters.Count > 1)
        {
            switch (parameters[1])
            {
                case "stop":
                    ManagerAnimations.AnimationStop(animationId);
                    break;
                case "play":
                    ManagerAnimations.AnimationPlay(animationId);
                    break;
                case "playfrombeginning":
                    ManagerAnimations.AnimationPlayFromBeginning(animationId);
                    break;
                case "pause":
                    ManagerAnimations.AnimationPause(animationId);
                    break;
                case "previous":
                    ManagerAnimations.AnimationPrevious(animationId);
                    break;
                case "next":
                    ManagerAnimations.AnimationNext(animationId);
                    break;
                case "seek":
                    // A seek with no time token is ignored without a message.
                    if (parameters.Count > 2)
                    {
                        float seekTime;
                        if (float.TryParse(parameters[2].Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out seekTime))
                        {
                            ManagerAnimations.AnimationSeek(animationId, seekTime);
                        }
                        else
                        {
                            ProcessCommandError("ANIMATION - failed to parse seek time");
                            return;
                        }
                    }
                    break;
                default:
                    {
                        ProcessCommandError("ANIMATION - failed to parse animation action");
                        return;
                    }
            }
        }
    }

    /// <summary>
    /// Handles "dolly: &lt;index&gt; &lt;action&gt;" with stop, play, playfrombeginning, pause,
    /// previous and next. There is no seek, so a seek word is reported and any tokens after the
    /// action are ignored.
    /// </summary>
    void ProcessCommandDolly(string commandLine, int parametersIndex)
    {
        List<string> parameters = GetParameters(commandLine, parametersIndex);

        int dollyId = 0;
        if (parameters.Count > 0 && !int.TryParse(parameters[0], out dollyId))
        {
            ProcessCommandError("DOLLY - Failed to parse dolly number");
            return;
        }

        if (parameters.Count > 1)
        {
            switch (parameters[1])
            {
                case "stop":
                    ManagerObjectsDolly.DollyStop(dollyId);
                    break;
                case "play":
                    ManagerObjectsDolly.DollyPlay(dollyId);
                    break;
                case "playfrombeginning":
                    ManagerObjectsDolly.DollyPlayfrombeginning(dollyId);
                    break;
                case "pause":
                    ManagerObjectsDolly.DollyPause(dollyId);
                    break;
                case "previous":
                    ManagerObjectsDolly.DollyPrevious(dollyId);
                    break;
                case "next":
                    ManagerObjectsDolly.DollyNext(dollyId);
                    break;
                default:
                    {
                        ProcessCommandError("DOLLY - failed to parse dolly action");
                        return;
                    }
            }
        }
    }
    /// <summary>
    /// Handles "actor: &lt;index&gt; [&lt;state&gt; &lt;duration&gt; [&lt;speed&gt;]]" by driving a
    /// Unity Animator directly. The scene object named "Actor" followed by the index is located and
    /// its name is shown in texteu. When a state is given, the Animator cross-fades to that state
    /// and can also take a new playback speed. Example: "actor: 2 Walk 0,25 1,5" finds "Actor2",
    /// cross-fades to "Walk" with 0.25 and sets the speed to 1.5.
    /// </summary>
    void ProcessCommandActor(string commandLine, int parametersIndex)
    {
        List<string> parameters = GetParameters(commandLine, parametersIndex);
        // An actor line needs at least the index; an empty parameter list is reported.
        if (parameters.Count ==0) {
                    ProcessCommandError("ACTOR - No parameters provided");
                    return;
                }
        int dollyId;
        if (!int.TryParse(parameters[0], out dollyId))
        {
            ProcessCommandError("ACTOR - Failed to parse actor index");
            return;
        }
        
        //IN hierachie
        string tagName = "Actor";
        // GameObject.Find searches by name, not by tag, and returns only active objects. The actor
        // therefore has to be active and named exactly "Actor" plus the index, for example
        // "Actor3".
        GameObject actor = GameObject.Find(tagName + dollyId);

        // Vérifier si le GameObject a été trouvé
        if (actor == null)
        {
            
            ProcessCommandError("ANIMATION - Character not found with tag: " +tagName+dollyId);
            return;
        }
        // The label is updated as soon as the actor is found, before the Animator check, so it
        // changes even when the rest of the command fails.
        texteu.text = actor.name + " " + dollyId;

        // Récupérer le composant Animator du GameObject
        Animator animator = actor.GetComponent<Animator>();
        
        // Vérifier si le composant Animator existe
        if (animator == null)
        {
            ProcessCommandError("ANIMATION - Animator component not found on character");
            return;
        }

        // With only the index given, the command ends after finding the actor and updating the
        // label.
        if (parameters.Count > 1)
        {
                    float transitionDuration;
                    // A state name without a duration is an error; the duration and the speed both
                    // accept a comma or a dot.
                    if (parameters.Count < 3 || !float.TryParse(parameters[2].Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out transitionDuration))
                    {
                        ProcessCommandError("ACTOR - Failed to parse transition duration");
                        return;
                    }
                    // Unity's Animator.CrossFade takes a normalized transition duration, not
                    // seconds.
                    animator.CrossFade(parameters[1], transitionDuration);

                    // The speed is applied after the cross-fade has started, and Animator.speed
                    // scales the whole Animator, not only the new state. A bad speed is reported,
                    // but by then the cross-fade is already under way.
                    if (parameters.Count > 3) {
                         float animatorSpeed;
                         if (!float.TryParse(parameters[3].Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out animatorSpeed))
                         {
                             ProcessCommandError("ACTOR - Failed to parse speed");
                             return;
                         }
                         animator.speed = animatorSpeed;
                    }
            }
        }


    /// <summary>
    /// Every parse failure in the text handlers ends here. It is shown on the status display with
    /// the error flag and is not thrown.
    /// </summary>
    void ProcessCommandError(string message)
    {
        ManagerUI.MainWindow.StatusDisplay.DisplayMessage(message, true);
    }

    #endregion

    #region Encapsulating commands

    /// <summary>
    /// The playback helpers below act at once and are not Command objects, so nothing is added to
    /// the history and they cannot be undone. This one plays an animation on one object. When
    /// either id fails to resolve, nothing happens and no message is shown. Otherwise the status
    /// reads "&lt;object&gt; animation &lt;name&gt; PLAY", with the name taken from the animation's
    /// "name" setting as a DataParameterString.
    /// </summary>
    public void ObjectAnimationPlay(Guid dataObjectId, Guid dataAnimationId, bool autoRestart = false)
    { 
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataObject != null && dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = dataObject.GetSettingName().Value + " animation " + animationName + " PLAY";
            ManagerAnimations.ObjectAnimationPlay(dataObjectId, dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Plays an animation by its own id without naming an object; the status reads "Animation
    /// &lt;name&gt; PLAY", and an unknown id does nothing.
    /// </summary>
    public void AnimationPlay(Guid dataAnimationId, bool autoRestart = false)
    {
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = "Animation " + animationName + " PLAY";
            ManagerAnimations.AnimationPlay(dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Object-level pause, with the same lookups and the same silent skip as ObjectAnimationPlay.
    /// </summary>
    public void ObjectAnimationPause(Guid dataObjectId, Guid dataAnimationId)
    {
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataObject != null && dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = dataObject.GetSettingName().Value + " animation " + animationName + " PAUSE";
            ManagerAnimations.ObjectAnimationPause(dataObjectId, dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Pauses an animation by id; an unknown id does nothing.
    /// </summary>
    public void AnimationPause(Guid dataAnimationId)
    {
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = "Animation " + animationName + " PAUSE";
            ManagerAnimations.AnimationPause(dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Object-level step to the next position through ManagerAnimations; nothing happens when
    /// either id is unknown.
    /// </summary>
    public void ObjectAnimationNext(Guid dataObjectId, Guid dataAnimationId)
    {
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
        if (dataObject != null && dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = dataObject.GetSettingName().Value + " animation " + animationName + " NEXT";
            ManagerAnimations.ObjectAnimationNext(dataObjectId, dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Animation-level next; an unknown id does nothing.
    /// </summary>
    public void AnimationNext(Guid dataAnimationId)
    {
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = "Animation " + animationName + " NEXT";
            ManagerAnimations.AnimationNext(dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Object-level previous, with the same silent skip on unknown ids.
    /// </summary>
    public void ObjectAnimationPrevious(Guid dataObjectId, Guid dataAnimationId)
    {
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataObject != null && dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = dataObject.GetSettingName().Value + " animation " + animationName + " PREVIOUS";
            ManagerAnimations.ObjectAnimationPrevious(dataObjectId, dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Animation-level previous; an unknown id does nothing.
    /// </summary>
    public void AnimationPrevious(Guid dataAnimationId)
    {
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = "Animation " + animationName + " PREVIOUS";
            ManagerAnimations.AnimationPrevious(dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Object-level stop, with the same silent skip on unknown ids.
    /// </summary>
    public void ObjectAnimationStop(Guid dataObjectId, Guid dataAnimationId)
    {
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataObject != null && dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = dataObject.GetSettingName().Value + " animation " + animationName + " STOP";
            ManagerAnimations.ObjectAnimationStop(dataObjectId, dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Animation-level stop; an unknown id does nothing.
    /// </summary>
    public void AnimationStop(Guid dataAnimationId)
    {
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = "Animation " + animationName + " STOP";
            ManagerAnimations.AnimationStop(dataAnimationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Seeks one object's animation. The time is written into the message with float.ToString,
    /// which follows the current culture, so it may read "SEEK TO 2.5" or "SEEK TO 2,5".
    /// </summary>
    public void ObjectAnimationSeek(Guid dataObjectId, Guid dataAnimationId, float time)
    {
        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataObject != null && dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = dataObject.GetSettingName().Value + " animation " + animationName + " SEEK TO " + time.ToString();
            ManagerAnimations.ObjectAnimationSeek(dataObjectId, dataAnimationId, time);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Animation-level seek, with the same culture-dependent time text.
    /// </summary>
    public void AnimationSeek(Guid dataAnimationId, float time)
    {
        DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);

        if (dataAnimation != null)
        {
            string animationName = (dataAnimation.GetSetting("name") as DataParameterString).Value;
            string settingName = "Animation " + animationName + " SEEK TO " + time.ToString();
            ManagerAnimations.AnimationSeek(dataAnimationId, time);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Plays a media player by id. The name is read from the player before anything else, so the id
    /// is expected to resolve. The two flags run optional resets before playing, in this order:
    /// restart the playlist by playing clip 0, then seek the current clip to its start. Example:
    /// with both flags true, this calls PlayClip(id, 0), then SeekToStart(id), then Play(id).
    /// </summary>
    public void MediaPlayerPlay(Guid dataMediaPlayerId, bool autoRestartPlaylist = false, bool autoRestartClip = false)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " PLAY";

        if (autoRestartPlaylist)
        {
            ManagerMediaPlayers.MediaPlayerPlayClip(dataMediaPlayerId, 0);
        }
        
        if (autoRestartClip)
        {
            ManagerMediaPlayers.MediaPlayerSeekToStart(dataMediaPlayerId);
        }

        ManagerMediaPlayers.MediaPlayerPlay(dataMediaPlayerId);

        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }
    /// <summary>
    /// Uses the manager's own play-from-beginning routine instead of the two resets in
    /// MediaPlayerPlay.
    /// </summary>
    public void MediaPlayerPlayFromBeginning(Guid dataMediaPlayerId)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " PLAY FROM BEGINNIG";
        ManagerMediaPlayers.MediaPlayerPlayFromBeginning(dataMediaPlayerId);
        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }
    /// <summary>
    /// Pauses the player through ManagerMediaPlayers and posts a message built from its name.
    /// </summary>
    public void MediaPlayerPause(Guid dataMediaPlayerId)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " PLAY";
        ManagerMediaPlayers.MediaPlayerPause(dataMediaPlayerId);
        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }
    /// <summary>
    /// Moves the player to its next clip.
    /// </summary>
    public void MediaPlayerNext(Guid dataMediaPlayerId)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " NEXT";
        ManagerMediaPlayers.MediaPlayerNext(dataMediaPlayerId);
        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }
    /// <summary>
    /// Moves the player to its previous clip; like the other media player helpers, it reads the
    /// name first and so expects a valid id.
    /// </summary>
    public void MediaPlayerPrevious(Guid dataMediaPlayerId)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " PREVIOUS";
        //Previous clip
        ManagerMediaPlayers.MediaPlayerPrevious(dataMediaPlayerId);
        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }
    /// <summary>
    /// Jumps to a playlist entry by index through MediaPlayerPlayClip, the same call
    /// MediaPlayerPlay uses with index 0 to restart a playlist.
    /// </summary>
    public void MediaPlayerJump(Guid dataMediaPlayerId, int itemIdex)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;

        string settingName = "Media player " + mediaPlayerName + " JUMP TO " + itemIdex.ToString();
        ManagerMediaPlayers.MediaPlayerPlayClip(dataMediaPlayerId, itemIdex);
        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }
    /// <summary>
    /// Seeks the current clip to a time; the time in the message follows the current culture's
    /// number format.
    /// </summary>
    public void MediaPlayerSeek(Guid dataMediaPlayerId, float time)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " SEEK TO " + time.ToString();

        ManagerMediaPlayers.MediaPlayerSeek(dataMediaPlayerId, time);

        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);

    }

    /// <summary>
    /// Stops the player and posts a STOP message.
    /// </summary>
    public void MediaPlayerStop(Guid dataMediaPlayerId)
    {
        string mediaPlayerName = ManagerMediaPlayers.GetDataMediaPlayer(dataMediaPlayerId).GetSettingName().Value;
        string settingName = "Media player " + mediaPlayerName + " STOP";

        ManagerMediaPlayers.MediaPlayerStop(dataMediaPlayerId);

        ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
    }

    /// <summary>
    /// The dolly helpers look the dolly up by id and do nothing when it is missing. They pass the
    /// looked-up object, not the id, to ManagerObjectsDolly, and the message reads "DOLLY
    /// &lt;name&gt; PLAY".
    /// </summary>
    public void DollyPlay(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = ManagerObjectsDolly.GetDataObjectDolly(dataObjectDollyId);
        if (dataObjectDolly != null)
        {
            string objectDollyName = (dataObjectDolly.GetSetting("name") as DataParameterString).Value;
            string settingName = "DOLLY " + objectDollyName + " PLAY";
            ManagerObjectsDolly.DollyPlay(dataObjectDolly);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Pauses the dolly; an unknown id does nothing.
    /// </summary>
    public void DollyPause(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = ManagerObjectsDolly.GetDataObjectDolly(dataObjectDollyId);
        if (dataObjectDolly != null)
        {
            string objectDollyName = (dataObjectDolly.GetSetting("name") as DataParameterString).Value;
            string settingName = "DOLLY " + objectDollyName + " PAUSE";
            ManagerObjectsDolly.DollyPause(dataObjectDolly);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Moves the dolly to its next step.
    /// </summary>
    public void DollyNext(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = ManagerObjectsDolly.GetDataObjectDolly(dataObjectDollyId);
        if (dataObjectDolly != null)
        {
            string objectDollyName = (dataObjectDolly.GetSetting("name") as DataParameterString).Value;
            string settingName = "DOLLY " + objectDollyName + " NEXT";
            ManagerObjectsDolly.DollyNext(dataObjectDolly);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }

    /// <summary>
    /// Moves the dolly to its previous step.
    /// </summary>
    public void DollyPrevious(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = ManagerObjectsDolly.GetDataObjectDolly(dataObjectDollyId);
        if (dataObjectDolly != null)
        {
            string objectDollyName = (dataObjectDolly.GetSetting("name") as DataParameterString).Value;
            string settingName = "DOLLY " + objectDollyName + " PREVIOUS";
            ManagerObjectsDolly.DollyPrevious(dataObjectDolly);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    /// <summary>
    /// Stops the dolly; an unknown id does nothing.
    /// </summary>
    public void DollyStop(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = ManagerObjectsDolly.GetDataObjectDolly(dataObjectDollyId);
        if (dataObjectDolly != null)
        {
            string objectDollyName = (dataObjectDolly.GetSetting("name") as DataParameterString).Value;
            string settingName = "DOLLY " + objectDollyName + " STOP";
            ManagerObjectsDolly.DollyStop(dataObjectDolly);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(settingName, false);
        }
    }
    #endregion

    #region Commands (Non Command Types

    #region Command

    /// <summary>
    /// Base for every undoable action. A subclass constructor saves the state UndoCommand needs,
    /// fills DoCommandName and UndoCommandName, and calls DoCommand itself, so creating the object
    /// already performs the action; the caller then passes it to AddCommand. Cancelled tells
    /// AddCommand to leave the command out of the history. DoCommand runs again on every redo,
    /// which is why many subclasses keep the id from their first run and stamp it onto the item
    /// they recreate.
    /// </summary>
    public abstract class Command
    {
        /// <summary>
        /// Set by the base constructor before any subclass constructor body runs, so subclasses can
        /// use it right away.
        /// </summary>
        public ManagerCommands ManagerCommands { get; set; }
        /// <summary>
        /// Status text shown when the action is applied or redone; most subclasses build it from
        /// item names read in the constructor.
        /// </summary>
        public string DoCommandName { get; set; }
        public string UndoCommandName { get; set; }

        /// <summary>
        /// Set when the action could not be carried out. AddCommand then shows "Command cancelled"
        /// and does not store the command.
        /// </summary>
        public bool Cancelled { get; set; }
        public Command()
        {
            // FindObjectOfType is a scene-wide search, reached here through the static members the
            // enclosing class inherits; it runs once for each command created.
            ManagerCommands = FindObjectOfType(typeof(ManagerCommands)) as ManagerCommands;
        }
        /// <summary>
        /// These defaults do nothing; each subclass in this class overrides both.
        /// </summary>
        public virtual void DoCommand() { }
        public virtual void UndoCommand() { }
    }

    #endregion Control panel Command

    #region Control Panel Commands

    /// <summary>
    /// Switches the project's control panel layout by writing the layout id setting. The previous
    /// id is read from the project when the command is built and is written back on undo. Both
    /// status texts use layout names looked up at construction, so the undo text names the layout
    /// that was active then.
    /// </summary>
    public class SetControlPanelLayout : Command
    {
        private Guid previousControlPanelLayoutId;
        private Guid newControlPanelLayoutId;
        public SetControlPanelLayout(Guid controlPanelLayoutId)
        {
            previousControlPanelLayoutId = ManagerCommands.ManagerProject.DataProject.GetSettingControlPanelLayoutId().Value;
            DataControlPanelLayout previousLayout = ManagerCommands.ManagerControlPanel.GetLayout(previousControlPanelLayoutId);
            newControlPanelLayoutId = controlPanelLayoutId;
            DataControlPanelLayout newLayout = ManagerCommands.ManagerControlPanel.GetLayout(newControlPanelLayoutId);

            DoCommandName = "Set control panel layout to " + newLayout.GetName();
            UndoCommandName = "Set control panel layout to " + previousLayout.GetName();
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerProject.DataProject.GetSettingControlPanelLayoutId().Value = newControlPanelLayoutId;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerProject.DataProject.GetSettingControlPanelLayoutId().Value = previousControlPanelLayoutId;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    #endregion Control panel Command

    #region Object Commands

    /// <summary>
    /// Creates one object, or a grid of objects under a new group, of a given data type. The
    /// constructor picks the case: virtual cameras, mesh primitives in a grid, a mesh imported from
    /// a file, or lights and light fixtures in a grid with DMX addressing. The first DoCommand
    /// creates everything and records it in newDataObjects. A redo restores those same objects
    /// instead of creating new ones, along with the same group if there is one. Limits are checked
    /// for each object and can cancel the command.
    /// </summary>
    public class AddObject : Command
    {
        /// <summary>
        /// Requested data type; it decides which AddDataObject overload is used, which limit
        /// applies and how objects are positioned.
        /// </summary>
        Type dataObjectType;
        /// <summary>
        /// Used only by the primitive constructor, and by DoCommand when the type is
        /// DataObjectMeshPrimitive.
        /// </summary>
        DataObjectMeshPrimitive.PrimitiveTypes primitiveType;
        /// <summary>
        /// Source file for imported meshes; used only when the type is DataObjectMeshImported.
        /// </summary>
        string filepath;

        /// <summary>
        /// Selection captured inside each load callback just before that callback changes it;
        /// UndoCommand puts it back.
        /// </summary>
        Guid previousDataDataObjectSelectedId;
        Guid targetId;
        /// <summary>
        /// Objects created on the first run, in creation order. Slot i of DoCommand's loop maps to
        /// index i - 1, and a redo restores these objects instead of creating new ones.
        /// </summary>
        List<DataObject> newDataObjects;
        /// <summary>
        /// Sub-objects of the last loaded object, as reported by
        /// GetDataObjectMeshImportedSubObjects; on redo each restored object receives this list.
        /// </summary>
        List<DataObjectMesh> newDataObjectMeshImportedSubObjects;
        /// <summary>
        /// Filled by UndoCommand with a copy of a dolly's way points, so that a redo can hand them
        /// back to RestoreObject.
        /// </summary>
        List<DataObjectDollyWayPoint> dataDollyWayPoints = new List<DataObjectDollyWayPoint>();

        /// <summary>
        /// Group created when more than one object is requested. It is kept so that a redo restores
        /// the same group and undo can delete it.
        /// </summary>
        DataObject dataObjectGroup;

        /// <summary>
        /// DMX universe given to the link of every fixture this command creates.
        /// </summary>
        int universe;
        /// <summary>
        /// Next DMX start address; it advances by each fixture's channel count as the fixtures
        /// finish loading.
        /// </summary>
        int address;

        /// <summary>
        /// Objects per axis; a 0 on an axis still counts as one object in totalNumberOfObjects.
        /// </summary>
        Vector3 numberOfObjects;
        Vector3 spacing;
        /// <summary>
        /// Defaults to 1, which the virtual camera and imported constructors rely on, since they
        /// never set it.
        /// </summary>
        int totalNumberOfObjects = 1;

        /// <summary>
        /// Grid cursor for the next created object; OnObjectCreated advances x first, then y, then
        /// z.
        /// </summary>
        int currentIndexX;
        int currentIndexY;
        int currentIndexZ;

        /// <summary>
        /// For virtual cameras
        /// </summary>
        /// <param name="dataObjectType"></param>
        public AddObject(Type dataObjectType)
        {
            // Virtual camera constructor: the grid fields keep their defaults, so exactly one
            // camera is requested and no group is made.
            newDataObjects = new List<DataObject>();

            DoCommandName = "Add " + dataObjectType.ToString();
            UndoCommandName = "Remove ";

            this.dataObjectType = dataObjectType;
            DoCommand();
        }

        /// <summary>
        /// Primitives
        /// </summary>
        /// <param name="dataObjectType"></param>
        /// <param name="primitiveType"></param>
        public AddObject(Type dataObjectType, DataObjectMeshPrimitive.PrimitiveTypes primitiveType, Vector3 numberOfObjects, Vector3 spacing)
        {
            // Primitive constructor: requests a grid of primitives, with numberOfObjects per axis
            // spaced by spacing.
            newDataObjects = new List<DataObject>();

            DoCommandName = "Add " + dataObjectType.ToString();
            UndoCommandName = "Remove " + dataObjectType.ToString();

            this.primitiveType = primitiveType;
            this.dataObjectType = dataObjectType;
            this.numberOfObjects = numberOfObjects;
            this.spacing = spacing;

            // An axis count of 0 is read as 1, and the product is truncated to an int. Example:
            // (3, 2, 0) gives 3 * 2 * 1 = 6 objects. More than one object also makes DoCommand
            // create a parent group.
            totalNumberOfObjects = (int)((numberOfObjects.x == 0 ? 1 : numberOfObjects.x) * (numberOfObjects.y == 0 ? 1 : numberOfObjects.y) * (numberOfObjects.z == 0 ? 1 : numberOfObjects.z));
            DoCommand();
        }

        /// <summary>
        /// Imported objects
        /// </summary>
        /// <param name="dataObjectType"></param>
        /// <param name="filepath"></param>
        public AddObject(Type dataObjectType, string filepath)
        {
            // Imported constructor: one object loaded from filepath, so there is no grid and no
            // group.
            newDataObjects = new List<DataObject>();

            DoCommandName = "Add " + dataObjectType.ToString();
            UndoCommandName = "Remove " + dataObjectType.ToString();

            this.dataObjectType = dataObjectType;
            this.filepath = filepath;

            DoCommand();
        }

        /// <summary>
        /// Lights or lightFixtures
        /// </summary>
        /// <param name="dataObjectType"></param>
        /// <param name="universe"></param>
        /// <param name="startAddress"></param>
        public AddObject(Type dataObjectType, Vector3 numberOfObjects, Vector3 spacing, int universe = 0, int startAddress = 1)
        {
            // Lights and fixtures constructor: universe and startAddress feed the DMX link made
            // for each DataObjectLightFixture.
            newDataObjects = new List<DataObject>();

            DoCommandName = "Add " + dataObjectType.ToString();
            UndoCommandName = "Remove " + dataObjectType.ToString();

            this.dataObjectType = dataObjectType;
            // A directional light system is always created alone, whatever counts were passed in.
            if (dataObjectType != typeof(DataSystemLightDirectionnal))
            {
                // Same product as in the primitive case, so (4, 1, 1) gives four fixtures.
                totalNumberOfObjects = (int)((numberOfObjects.x == 0 ? 1 : numberOfObjects.x) * (numberOfObjects.y == 0 ? 1 : numberOfObjects.y) * (numberOfObjects.z == 0 ? 1 : numberOfObjects.z));
            }
            else
            {
                totalNumberOfObjects = 1;
            }

            this.numberOfObjects = numberOfObjects;
            this.spacing = spacing;

            this.universe = universe;
            // startAddress defaults to 1; each later fixture takes the address right after the
            // previous fixture's channels.
            this.address = startAddress;

            DoCommand();
        }

        /// <summary>
        /// Builds or restores the group first, then runs once per requested object. For each slot,
        /// it checks the limit that applies, then either creates a new object on the first run or
        /// restores the one stored for that slot on redo. Objects and the group load through
        /// callbacks, so selection, DMX links and parenting are applied in those callbacks.
        /// </summary>
        public override void DoCommand()
        {
            if (totalNumberOfObjects > 1)
            {
                // Null only on the first run; a redo keeps the previous group object and restores
                // it.
                if (dataObjectGroup == null)
                {
                    dataObjectGroup = ManagerCommands.ManagerObjects.AddDataObject(typeof(DataObjectGroup));
                    // if dataObjectType is a LightSystem or LightFixture, add the device name to the group name
                    if (dataObjectType.IsSubclassOf(typeof(DataObjectLightSystem)))
                    {
                        // Reads a static field named LightSystemType from the requested type
                        // through reflection (GetValue(null) reads a static field) and names the
                        // group "<value> lights".
                        string deviceName = dataObjectType.GetField("LightSystemType").GetValue(null).ToString();
                        dataObjectGroup.GetSettingName().Value = deviceName + " lights";
                    }
                    else if (dataObjectType.IsSubclassOf(typeof(LightFixture)))
                    {
                        // Names fixture groups the same way, from their static DeviceName field.
                        string deviceName = dataObjectType.GetField("DeviceName").GetValue(null).ToString();
                        dataObjectGroup.GetSettingName().Value = deviceName + " lights";
                    }

                    //set position
                    float spacingY = 0;
                    // Light groups are raised to y = 3; OnObjectCreated lowers centerY by the same
                    // 3 for each light.
                    if (dataObjectType.IsSubclassOf(typeof(DataObjectLight))) spacingY = 3;
                    dataObjectGroup.SetPropertyPosition(new Vector3(0, spacingY, 0));

                    // The empty callback means nothing waits on the group's load; children are
                    // parented to it in their own callbacks.
                    ManagerCommands.ManagerObjects.LoadObject(dataObjectGroup, dataObjectLoaded => { });
                }
                else
                {
                    // Redo path: the group comes back with no sub-objects and no way points.
                    ManagerCommands.ManagerObjects.RestoreObject(dataObjectGroup, new List<(DataObjectMesh, List<Guid>)>(), new List<DataObjectDollyWayPoint>(), dataObjectLoaded => { });
                }
            }



            // Slots are numbered from 1, so slot i matches newDataObjects[i - 1].
            for (int i = 1; i <= totalNumberOfObjects; i++)
            {
                // An object may be added when one of four cases holds: a virtual camera while
                // under VirtualCamerasLimit; an imported mesh while ImportEnable is set; a
                // directional light system while none is in the light fixtures list; or any other
                // type, with no check. Because && binds tighter than ||, the unbracketed first and
                // last clauses each form one case.
                if (dataObjectType == typeof(DataObjectVirtualCamera) && ManagerCommands.ManagerObjectsVirtualCameras.VirtualCameras.Count < ManagerCommands.ManagerApplication.DataApplication.VirtualCamerasLimit
                    || (dataObjectType == typeof(DataObjectMeshImported) && ManagerCommands.ManagerApplication.DataApplication.ImportEnable)
                    || (dataObjectType == typeof(DataSystemLightDirectionnal) && ManagerCommands.ManagerObjectsLightFixtures.LightFixtures.Find((DataObjectLight lightfixture) => lightfixture.GetType() == typeof(DataSystemLightDirectionnal)) == null)
                    || dataObjectType != typeof(DataObjectVirtualCamera) && dataObjectType != typeof(DataObjectMeshImported) && dataObjectType != typeof(DataSystemLightDirectionnal))
                {
                    // A slot beyond the stored list has never been created, which is true of every
                    // slot on the first run. On redo every slot is filled, so the restore branch
                    // runs.
                    if (i > newDataObjects.Count)
                    {
                        if (dataObjectType == typeof(DataObjectMeshPrimitive))
                        {
                            // Primitives use the overload that takes the primitive shape.
                            OnObjectCreated(ManagerCommands.ManagerObjects.AddDataObject(primitiveType));
                        }
                        else if (dataObjectType == typeof(DataObjectMeshImported))
                        {
                            // Imported meshes load from disk and report back through a callback,
                            // so OnObjectCreated can run after this loop has moved on.
                            ManagerCommands.ManagerObjects.AddDataObject(filepath, dataObject =>
                            {
                                OnObjectCreated(dataObject);
                            });
                        }
                        else
                        {
                            // Every other type, including lights, fixtures and cameras, is created
                            // from its type alone.
                            OnObjectCreated(ManagerCommands.ManagerObjects.AddDataObject(dataObjectType));
                        }

                    }
                    else
                    {
                        // Each remembered sub-object is passed to RestoreObject with a null child
                        // list.
                        List<(DataObjectMesh, List<Guid>)> subs = new List<(DataObjectMesh, List<Guid>)>();
                        foreach (DataObjectMesh dataObjectMesh in newDataObjectMeshImportedSubObjects)
                        {
                            subs.Add((dataObjectMesh, null));
                        }
                        // Once the object is restored, the group is selected if there is one,
                        // otherwise the last object in newDataObjects, and the editor view centers
                        // on it.
                        ManagerCommands.ManagerObjects.RestoreObject(newDataObjects[i - 1], subs, dataDollyWayPoints, dataObjectLoaded =>
                        {
                            if (dataObjectGroup != null)
                                ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectGroup.Id;
                            else ManagerCommands.ManagerObjects.DataObjectSelectedId = newDataObjects[newDataObjects.Count - 1].Id;

                            ManagerCommands.ManagerUI.MainWindow.EditorView.CenterToSelection();
                        });
                        
                    }
                    // The message is shown once for each object that passed its check, so a grid
                    // of six shows it six times.
                    ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
                }
                else
                {
                    // A failed check shows a modal and marks the command cancelled; the loop still
                    // goes on over the remaining slots.
                    ManagerCommands.ManagerUI.ModalBox("Object can not be added", "Maximum number of objects reached", false);
                    Cancelled = true;
                }
            }
        }

        /// <summary>
        /// Registers a freshly created object: stores it, places it in the grid, advances the grid
        /// cursor and then loads it. A null object, meaning creation failed, only marks the command
        /// cancelled. This runs only when objects are first created, so the cursor fields are never
        /// reset for a redo.
        /// </summary>
        private void OnObjectCreated(DataObject dataObject)
        {
            if (dataObject != null)
            {
                newDataObjects.Add(dataObject);

                // Virtual cameras keep the position they were created with.
                if (dataObjectType != typeof(DataObjectVirtualCamera))
                {
                    //centrer la position de chacun des sous objets
                    float centerX = (numberOfObjects.x - 1) * spacing.x * 0.5f;
                    float centerY = (numberOfObjects.y - 1) * spacing.y * 0.5f;
                    float centerZ = (numberOfObjects.z - 1) * spacing.z * 0.5f;
                    if (dataObjectType.IsSubclassOf(typeof(DataObjectLight))) centerY -= 3;

                    // Positions are centered on the group's origin, with center = (count - 1) *
                    // spacing * 0.5. Example: 3 objects along x with spacing 2 give centerX 2, so
                    // they sit at x = -2, 0 and 2. For lights, centerY has been reduced by 3,
                    // which adds 3 to every light's y.
                    dataObject.SetPropertyPosition(new Vector3(spacing.x * currentIndexX - centerX, spacing.y * currentIndexY - centerY, spacing.z * currentIndexZ - centerZ));
                }

                // Row-major advance: x wraps to 0 when it reaches the x count and y moves on, then
                // y wraps into z. For a 2 x 2 x 1 grid, the cells come out as (0,0,0), (1,0,0),
                // (0,1,0), (1,1,0).
                currentIndexX++;
                if (currentIndexX >= numberOfObjects.x)
                {
                    currentIndexX = 0;
                    currentIndexY++;
                    if (currentIndexY >= numberOfObjects.y)
                    {
                        currentIndexY = 0;
                        currentIndexZ++;
                    }
                }

                // Loading completes through the callback, and everything that needs the loaded
                // object is done there.
                ManagerCommands.ManagerObjects.LoadObject(dataObject, dataObjectLoaded =>
                {
                    if (dataObjectLoaded != null)
                    {
                        // Overwritten by each loaded object, so the list kept for redo comes from
                        // the last object to finish loading.
                        newDataObjectMeshImportedSubObjects = ManagerCommands.ManagerObjects.GetDataObjectMeshImportedSubObjects(dataObject.Id);
                        previousDataDataObjectSelectedId = ManagerCommands.ManagerObjects.DataObjectSelectedId;

                        if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
                        {
                            targetId = (dataObject as DataObjectVirtualCamera).DataObjectTargetId;
                        }
                        else if (dataObject.GetType() == typeof(DataObjectLightFixture))
                        {
                            // Each fixture gets a DMX link on its "dmxChannels" property with the
                            // shared universe and the current address, and the address then moves
                            // past this fixture's channels. Example: start address 1 and 8-channel
                            // fixtures give 1, 9, 17, in the order the callbacks run.
                            DataLinkDMX dataLinkDMX = ManagerCommands.ManagerLinks.AddLink(dataObject.Id, "dmxChannels", typeof(DataLinkDMX)) as DataLinkDMX;
                            dataLinkDMX.GetSettingUniverse().Value = universe;
                            dataLinkDMX.GetSettingAddress().Value = address;
                            ManagerCommands.ManagerLinks.LoadLink(dataLinkDMX);

                            if (dataObject.GetType() == typeof(DataObjectLightFixture))
                                address += (dataObject as DataObjectLightFixture).NumberOfChannels;
                        }

                        // With a group, each loaded object is parented to it and the group becomes
                        // the selection; a single object is selected itself.
                        if (dataObjectGroup != null)
                        {
                            ManagerCommands.ManagerObjects.SetParent(dataObjectLoaded.Id, dataObjectGroup.Id);
                            ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectGroup.Id;
                        }
                        else ManagerCommands.ManagerObjects.DataObjectSelectedId = newDataObjects[newDataObjects.Count - 1].Id;

                        ManagerCommands.ManagerUI.MainWindow.EditorView.CenterToSelection();
                    }
                    else
                    {
                        // A failed load is only logged; the command is not marked cancelled.
                        Debug.Log("Error while loading object");
                    }
                });

            }
            else
            {
                Cancelled = true;
            }
        }
        /// <summary>
        /// Removes every created object, then the group. A dolly's way points are copied first so a
        /// redo can restore them, each object is marked as not loaded, and for mesh types the
        /// materials listed in MaterialIds are deleted too. The selection returns to the id
        /// captured during creation.
        /// </summary>
        public override void UndoCommand()
        {
            foreach (DataObject dataObject in newDataObjects)
            {
                if (dataObject.GetType() == typeof(DataObjectDolly))
                {
                    dataDollyWayPoints = new List<DataObjectDollyWayPoint>((dataObject as DataObjectDolly).WayPoints);
                }
                ManagerCommands.ManagerObjects.DeleteObject(dataObject.Id);
                dataObject.Loaded = false;

                // Tested on the requested type, so it covers DataObjectMesh and any subclass of
                // it.
                if (dataObjectType == typeof(DataObjectMesh) || dataObjectType.IsSubclassOf(typeof(DataObjectMesh)))
                {
                    foreach (Guid materialId in (dataObject as DataObjectMesh).MaterialIds)
                    {
                        ManagerCommands.ManagerMaterials.DeleteMaterial(materialId);
                    }
                }

                // Done inside the loop, so the selection and the message repeat for each object
                // and the last pass leaves the final values.
                ManagerCommands.ManagerObjects.DataObjectSelectedId = previousDataDataObjectSelectedId;
                ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
            }

            // The group is removed last, after its children have been deleted.
            if (dataObjectGroup != null)
            {
                ManagerCommands.ManagerObjects.DeleteObject(dataObjectGroup.Id);
                dataObjectGroup.Loaded = false;
            }
        }
    }

    /// <summary>
    /// Deletes an object together with its links and tracking, and keeps what is needed to bring
    /// all of it back. The links, a tracking clone, the dolly way points, the imported sub-objects
    /// with their children's ids, and the names are captured before DoCommand runs. An id that
    /// resolves to no object cancels the command without changing anything.
    /// </summary>
    public class DeleteObject : Command
    {
        DataObject dataObjectDeleted;
        List<Guid> dataObjectIdChildren;
        List<(DataObjectMesh, List<Guid>)> subObjects;
        List<DataLink> dataLinks;
        List<DataObjectDollyWayPoint> dataDollyWayPoints;
        DataTracking previousDataTracking;
        public DeleteObject(Guid dataObjectId)
        {
            dataObjectDeleted = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            // Links are read before the deletion, since DoCommand removes them first.
            dataLinks = ManagerCommands.ManagerLinks.GetDataLinks(dataObjectId);

            DataTracking dataTracking = ManagerCommands.ManagerTrackings.GetObjectDataTracking(dataObjectId);
            if (dataTracking != null)
            {
                // The original Id is copied onto the clone so the restored tracking keeps its id.
                previousDataTracking = dataTracking.Clone() as DataTracking;
                previousDataTracking.Id = dataTracking.Id;
            }

            DataObjectDolly dataObjectDolly = ManagerCommands.ManagerObjectsDolly.GetDataObjectDolly(dataObjectId);
            if (dataObjectDolly != null)
            {
                // A new list holding the same way point objects, so later changes to the dolly's
                // own list do not alter what undo restores.
                dataDollyWayPoints = new List<DataObjectDollyWayPoint>();
                foreach (DataObjectDollyWayPoint dollyWayPoint in dataObjectDolly.WayPoints)
                {
                    dataDollyWayPoints.Add(dollyWayPoint);
                }
            }


            if (dataObjectDeleted != null)
            {
                subObjects = new List<(DataObjectMesh, List<Guid>)>();
                // For every imported sub-object, the ids of its children are stored so
                // RestoreObject can reattach them.
                foreach (DataObjectMesh subObject in ManagerCommands.ManagerObjects.GetDataObjectMeshImportedSubObjects(dataObjectId))
                {
                    List<DataObject> dataObjects = ManagerCommands.ManagerObjects.GetDataObjectChildren(subObject.Id);
                    List<Guid> ids = new List<Guid>();
                    foreach (DataObject dataObject in dataObjects) ids.Add(dataObject.Id);
                    subObjects.Add((subObject, ids));
                }

                DoCommandName = "Delete " + dataObjectDeleted.GetSettingName().Value;
                UndoCommandName = "Restore " + dataObjectDeleted.GetSettingName().Value;

                dataObjectIdChildren = new List<Guid>();
                foreach (DataObject dataObjectChild in ManagerCommands.ManagerObjects.GetDataObjectChildren(dataObjectId))
                {
                    dataObjectIdChildren.Add(dataObjectChild.Id);
                }

                DoCommand();
            }
            else
            {
                // There is nothing to delete, so AddCommand will discard this command.
                Cancelled = true;
            }
        }
        /// <summary>
        /// Links and tracking are removed first, while the object they refer to still exists, and
        /// the object itself goes last.
        /// </summary>
        public override void DoCommand()
        {
            foreach (DataLink dataLink in dataLinks)
            {
                ManagerCommands.ManagerLinks.DeleteLink(dataLink.Id);
            }
            if (previousDataTracking != null) ManagerCommands.ManagerTrackings.DeleteTracking(previousDataTracking.Id);
            ManagerCommands.ManagerObjects.DeleteObject(dataObjectDeleted.Id);
            dataObjectDeleted.Loaded = false;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        /// <summary>
        /// Brings the same object back with its sub-objects and way points and selects it once it
        /// has loaded. It then restores the tracking and the links, the reverse of DoCommand's
        /// order.
        /// </summary>
        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.RestoreObject(dataObjectDeleted, subObjects, dataDollyWayPoints, dataObjectLoaded =>
            {
                ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectDeleted.Id;
            });

            if (previousDataTracking != null) ManagerCommands.ManagerTrackings.RestoreTracking(previousDataTracking);

            foreach (DataLink dataLink in dataLinks)
            {
                ManagerCommands.ManagerLinks.RestoreLink(dataLink);
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Clones an object and copies its links onto the clone. The first run records the clone's id,
    /// and for a virtual camera also the id of the target object made with it. A redo stamps those
    /// ids onto the new clone and target, so later history entries that name them still find them.
    /// Link ids are collected after the clone loads, for undo.
    /// </summary>
    public class DuplicateObject : Command
    {
        Guid dataObjectSourceId;
        Guid dataObjectCloneId;
        Guid targetCloneId;

        List<Guid> dataLinkIds;

        public DuplicateObject(Guid dataObjectSourceId)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectSourceId);

            DoCommandName = "Duplicate " + dataObject.GetSettingName().Value;
            UndoCommandName = "Delete clone of " + dataObject.GetSettingName().Value;

            this.dataObjectSourceId = dataObjectSourceId;
            dataLinkIds = new List<Guid>();

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.CloneObject(dataObjectSourceId, dataObjectCloned =>
            {

                if (dataObjectCloned != null)
                {
                    // Empty only on the first run.
                    if (dataObjectCloneId == Guid.Empty)
                    {
                        dataObjectCloneId = dataObjectCloned.Id;
                        if (dataObjectCloned.GetType() == typeof(DataObjectVirtualCamera))
                        {
                            // The cloned camera comes with its own target object; that target's id
                            // is kept for redo.
                            DataObject target = ManagerCommands.ManagerObjects.GetDataObject((dataObjectCloned as DataObjectVirtualCamera).DataObjectTargetId);
                            targetCloneId = target.Id;
                        }
                    }
                    else
                    {
                        // Redo path: reuses the id from the first run and relinks the camera to a
                        // target that carries the stored target id.
                        dataObjectCloned.Id = dataObjectCloneId;
                        if (dataObjectCloned.GetType() == typeof(DataObjectVirtualCamera))
                        {
                            DataObject target = ManagerCommands.ManagerObjects.GetDataObject((dataObjectCloned as DataObjectVirtualCamera).DataObjectTargetId);
                            target.Id = targetCloneId;
                            (dataObjectCloned as DataObjectVirtualCamera).DataObjectTargetId = targetCloneId;
                        }
                    }

                    ManagerCommands.ManagerObjects.LoadObject(dataObjectCloned, dataObjectLoaded =>
                    {
                        ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectLoaded.Id;

                        // Cleared before it is refilled, so a redo does not keep the ids of links
                        // that undo already deleted.
                        dataLinkIds.Clear();
                        foreach (DataLink dataLink in ManagerCommands.ManagerLinks.GetDataLinks(dataObjectSourceId))
                        {
                            // Each link of the source is added to the clone and loaded; the new
                            // link ids are what UndoCommand deletes.
                            DataLink newDataLink = ManagerCommands.ManagerLinks.AddLink(dataObjectCloned.Id, dataLink);
                            ManagerCommands.ManagerLinks.LoadLink(newDataLink);
                            dataLinkIds.Add(newDataLink.Id);
                        }
                    });
                }
                else
                {
                    // A failed clone marks the command cancelled.
                    Cancelled = true;
                }
            });

            // Shown right after the clone is requested, without waiting for the callback.
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        /// <summary>
        /// Deletes the clone, gives the selection back to the source and removes the copied links.
        /// </summary>
        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.DeleteObject(dataObjectCloneId);
            ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectSourceId;
            foreach (Guid dataLinkId in dataLinkIds)
            {
                ManagerCommands.ManagerLinks.DeleteLink(dataLinkId);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Fills a 3D grid with clones of a source object. The source takes cell (0,0,0), every other
    /// cell gets a clone offset by distance times its cell coordinates, and all of them go under a
    /// new group placed at the grid's center. The group itself takes the source's former parent.
    /// Example: count (3,1,1), distance (2,0,0) and a source at x = 5 put the group at 7 and the
    /// two clones at 7 and 9. The clone ids and the group id are kept for redo.
    /// </summary>
    public class CreateObjectPattern : Command
    {
        Guid dataObjectSourceId;
        Guid dataObjectGroupId;
        Guid previousDataObjectSourceParentId;
        List<Guid> dataObjectCloneIds;
        List<Guid> targetCloneIds;

        Vector3 count;
        Vector3 distance;

        public CreateObjectPattern(Guid dataObjectSourceId, Vector3 count, Vector3 distance)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectSourceId);

            DoCommandName = "Create Pattern Of  " + dataObject.GetSettingName().Value;
            UndoCommandName = "Delete Pattern Of " + dataObject.GetSettingName().Value;

            this.dataObjectSourceId = dataObjectSourceId;
            this.count = count;
            this.distance = distance;
            // Remembered so that undo can put the source back under its original parent.
            previousDataObjectSourceParentId = dataObject.GetSettingParentId().Value;


            dataObjectCloneIds = new List<Guid>();
            targetCloneIds = new List<Guid>();

            DoCommand();
        }

        public override void DoCommand()
        {

            DataObject dataObjectSource = ManagerCommands.ManagerObjects.GetDataObject(dataObjectSourceId);

            // A new group object is made on every run; on redo it receives the id stored the first
            // time.
            DataObjectGroup dataObjectGroup = ManagerCommands.ManagerObjectsGroups.AddGroup();
            if (dataObjectGroupId == Guid.Empty)
            {
                dataObjectGroupId = dataObjectGroup.Id;
            }
            else
            {
                dataObjectGroup.Id = dataObjectGroupId;
            }

            ManagerCommands.ManagerObjects.LoadObject(dataObjectGroup, dataObjectGroupLoaded =>
            {
                // The group is named "Pattern " plus the source's name, set without raising change
                // notifications.
                dataObjectGroupLoaded.GetSettingName().SetValueWithoutNotify(new DataParameterString("Pattern " + dataObjectSource.GetSettingName().Value));

                //center position
                float posx = dataObjectSource.GetPropertyPosition().Value.x + distance.x * (count.x - 1) / 2f;
                // Grid center along each axis is the source position plus distance * (count - 1) /
                // 2, e.g. 5 + 2 * 2 / 2 = 7 for three cells spaced 2 apart.
                float posy = dataObjectSource.GetPropertyPosition().Value.y + distance.y * (count.y - 1) / 2f;
                float posz = dataObjectSource.GetPropertyPosition().Value.z + distance.z * (count.z - 1) / 2f;
                dataObjectGroupLoaded.SetPropertyPosition(new Vector3(posx, posy, posz));

                // The source moves under the group first, then the group is attached where the
                // source used to be, so the pattern takes the source's old place in the hierarchy.
                ManagerCommands.ManagerObjects.SetParent(dataObjectSourceId, dataObjectGroupLoaded.Id);
                ManagerCommands.ManagerObjects.SetParent(dataObjectGroupLoaded.Id, previousDataObjectSourceParentId);

                // Counts loaded clones; it indexes the stored id lists so that a redo gives each
                // clone the id it had before.
                int index = 0;
                for (int z = 0; z < count.z; z++)
                {
                    for (int y = 0; y < count.y; y++)
                    {
                        for (int x = 0; x < count.x; x++)
                        {
                            // Cell (0,0,0) is the source itself and gets no clone.
                            if (x > 0 || y > 0 || z > 0)
                            {
                                ManagerCommands.ManagerObjects.CloneObject(dataObjectSourceId, dataObjectCloned =>
                                {
                                    if (dataObjectCloned != null)
                                    {
                                        // A stored id at this index means this run is a redo.
                                        if (dataObjectCloneIds.Count > index)
                                        {
                                            dataObjectCloned.Id = dataObjectCloneIds[index];
                                            if (dataObjectCloned.GetType() == typeof(DataObjectVirtualCamera))
                                            {
                                                DataObject target = ManagerCommands.ManagerObjects.GetDataObject((dataObjectCloned as DataObjectVirtualCamera).DataObjectTargetId);
                                                // The camera's target object also gets its stored id
                                                // and is relinked.
                                                target.Id = targetCloneIds[index];
                                                (dataObjectCloned as DataObjectVirtualCamera).DataObjectTargetId = targetCloneIds[index];
                                            }
                                        }
                                        else
                                        {
                                            // First run: records the new ids in creation order.
                                            dataObjectCloneIds.Add(dataObjectCloned.Id);

                                            if (dataObjectCloned.GetType() == typeof(DataObjectVirtualCamera))
                                            {
                                                DataObject target = ManagerCommands.ManagerObjects.GetDataObject((dataObjectCloned as DataObjectVirtualCamera).DataObjectTargetId);
                                                targetCloneIds.Add(target.Id);
                                            }
                                        }


                                        ManagerCommands.ManagerObjects.LoadObject(dataObjectCloned, dataObjectLoaded =>
                                        {
                                            ManagerCommands.ManagerObjects.SetParent(dataObjectLoaded.Id, dataObjectGroupId);
                                            // The position is an absolute offset from the source,
                                            // so cell (2,0,0) with distance x of 2 lies 4 units
                                            // from the source along x.
                                            Vector3 position = new Vector3((float)(dataObjectSource.GetPropertyPosition().Value.x + distance.x * x),
                                                (float)(dataObjectSource.GetPropertyPosition().Value.y + distance.y * y),
                                                (float)(dataObjectSource.GetPropertyPosition().Value.z + distance.z * z));
                                            dataObjectLoaded.SetPropertyPosition(position);
                                            // Moves on only after a clone has loaded.
                                            index++;
                                        });
                                    }
                                    else
                                    {
                                        // A failed clone marks the command cancelled.
                                        Cancelled = true;
                                    }
                                });
                            }
                        }
                    }
                }

                // The group is selected once every clone has been requested.
                ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectGroup.Id;

            });

            // The status message does not wait for the group's load callback.
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        /// <summary>
        /// Deletes the clones, then the group, then returns the source to its former parent and
        /// selects it.
        /// </summary>
        public override void UndoCommand()
        {
            foreach (Guid dataObjectCloneId in dataObjectCloneIds)
            {
                ManagerCommands.ManagerObjects.DeleteObject(dataObjectCloneId);
            }
            ManagerCommands.ManagerObjects.DeleteObject(dataObjectGroupId);
            ManagerCommands.ManagerObjects.SetParent(dataObjectSourceId, previousDataObjectSourceParentId);
            ManagerCommands.ManagerObjects.DataObjectSelectedId = dataObjectSourceId;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }

    }

    /// <summary>
    /// Renames an object. Both status texts are built from the name as it was before DoCommand ran.
    /// </summary>
    public class SetObjectName : Command
    {
        Guid dataObjectId;
        string newName;
        string previousName;

        public SetObjectName(Guid dataObjectId, string name)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Set " + dataObject.GetSettingName().Value + " Name";
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " Name";

            this.dataObjectId = dataObjectId;
            previousName = dataObject.GetSettingName().Value;
            newName = name;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).GetSettingName().Value = newName;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).GetSettingName().Value = previousName;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Reparents an object; the previous parent id comes from the object's parent setting at
    /// construction.
    /// </summary>
    public class SetObjectParent: Command
    {
        Guid dataObjectId;
        Guid newParentId;
        Guid previousParentId;

        public SetObjectParent(Guid dataObjectId, Guid parentId)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Set " + dataObject.GetSettingName().Value + " Parent";
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " Parent";

            this.dataObjectId = dataObjectId;
            previousParentId = dataObject.GetSettingParentId().Value;
            newParentId = parentId;
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.SetParent(dataObjectId, newParentId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.SetParent(dataObjectId, previousParentId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Applies one property value to an object. Both values are cloned, so later edits to the
    /// caller's parameter or to the live property do not change what DoCommand and UndoCommand
    /// apply. The property is found by name, so the incoming parameter's Name has to match an
    /// existing property.
    /// </summary>
    public class SetObjectProperty : Command
    {
        Guid dataObjectId;
        DataParameter previousProperty;
        DataParameter newProperty;


        public SetObjectProperty(Guid dataObjectId, DataParameter property)
        {
            DoCommandName = "Set object property " + property.Name;
            UndoCommandName = "Restore object property " + property.Name;

            this.dataObjectId = dataObjectId;
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            previousProperty = dataObject.GetProperty(property.Name).Clone();
            newProperty = property.Clone();
            DoCommand();
        }
        public override void DoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            dataObject.SetProperty(newProperty);

            // Virtual cameras get their thumbnail refreshed after a property change, and again on
            // undo.
            if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
            {
                ManagerCommands.ManagerObjectsVirtualCameras.UpdateThumbnail(dataObject as DataObjectVirtualCamera);
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            dataObject.SetProperty(previousProperty);

            if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
            {
                ManagerCommands.ManagerObjectsVirtualCameras.UpdateThumbnail(dataObject as DataObjectVirtualCamera);
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets every property of an object through ResetProperty. A clone of each property is taken
    /// first; the reset walks that snapshot by name, and undo reapplies each clone.
    /// </summary>
    public class ResetObjectProperties : Command
    {
        Guid dataObjectId;
        List<DataParameter> previousProperties;

        public ResetObjectProperties(Guid dataObjectId)
        {
            this.dataObjectId = dataObjectId;
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Reset " + dataObject.GetSettingName().Value + " properties";
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " properties";

            previousProperties = new List<DataParameter>();
            foreach (DataParameter dataParameter in dataObject.Properties)
            {
                previousProperties.Add(dataObject.GetProperty(dataParameter.Name).Clone());
            }

            DoCommand();
        }
        public override void DoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            foreach (DataParameter dataParameter in previousProperties)
            {
                dataObject.ResetProperty(dataParameter.Name);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            foreach (DataParameter previousProperty in previousProperties)
            {
                dataObject.SetProperty(previousProperty);
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Same pattern as SetObjectProperty, but for settings, with the names read from the object at
    /// construction.
    /// </summary>
    public class SetObjectSetting : Command
    {
        Guid dataObjectId;
        DataParameter previousSetting;
        DataParameter newSetting;

        public SetObjectSetting(Guid dataObjectId, DataParameter setting)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Set " + dataObject.GetSettingName().Value + " setting " + setting.Name;
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " setting " + setting.Name;

            this.dataObjectId = dataObjectId;
            previousSetting = dataObject.GetSetting(setting.Name).Clone();
            newSetting = setting.Clone();
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets a single named setting; undo sets the parameter captured at construction back onto
    /// the object.
    /// </summary>
    public class ResetObjectSetting : Command
    {
        Guid dataObjectId;
        string settingName;
        DataParameter previousSetting;

        public ResetObjectSetting(Guid dataObjectId, string settingName)
        {
            this.dataObjectId = dataObjectId;
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Reset " + dataObject.GetSettingName().Value + " " + settingName;
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " " + settingName;

            previousSetting = dataObject.GetSetting(settingName);
            this.settingName = settingName;
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).ResetSetting(settingName);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets every setting through ResetSettings. A clone of each setting is taken first, and undo
    /// applies them one by one.
    /// </summary>
    public class ResetObjectSettings : Command
    {
        Guid dataObjectId;
        List<DataParameter> previousSettings;

        public ResetObjectSettings(Guid dataObjectId)
        {
            this.dataObjectId = dataObjectId;
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Reset " + dataObject.GetSettingName().Value + " settings";
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " settings";

            previousSettings = new List<DataParameter>();
            foreach (DataParameter dataParameter in dataObject.Settings)
            {
                previousSettings.Add(dataObject.GetSetting(dataParameter.Name).Clone());
            }

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.GetDataObject(dataObjectId).ResetSettings();
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            foreach(DataParameter dataParameter in previousSettings)
            {
                dataObject.SetSetting(dataParameter);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Sets an object's visibility on one mixer and applies the same value to the children returned
    /// by GetDataObjectChildren. Undo restores the parent's and each child's own previous value, so
    /// children that differed from the parent come back as they were.
    /// </summary>
    public class SetObjectVisibility : Command
    {
        Guid dataObjectId;
        Guid dataMixerId;
        bool previousVisibility;
        List<(Guid, bool)> previousChildrenVisibility;
        bool newVisibility;

        public SetObjectVisibility(Guid dataObjectId, Guid dataMixerId, bool visibility)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);

            DoCommandName = "Set " + dataObject.GetSettingName().Value + " Visibility On Virtual Output " + dataMixer.GetSettingName().Value;
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " Visibility On Virtual Output " + dataMixer.GetSettingName().Value;

            this.dataObjectId = dataObjectId;
            this.dataMixerId = dataMixerId;
            previousVisibility = ManagerCommands.ManagerObjects.GetVisibility(dataObjectId, dataMixerId);
            newVisibility = visibility;

            previousChildrenVisibility = new List<(Guid, bool)>();
            foreach (DataObject dataObjectChild in ManagerCommands.ManagerObjects.GetDataObjectChildren(dataObjectId))
            {
                // Each child's visibility is saved for this mixer only.
                previousChildrenVisibility.Add((dataObjectChild.Id, ManagerCommands.ManagerObjects.GetVisibility(dataObjectChild.Id, dataMixerId)));
            }

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.SetVisibility(dataObjectId, dataMixerId, newVisibility);
            // Children are read again when this runs, so a child added later also gets the new
            // value on redo.
            foreach (DataObject dataObjectChild in ManagerCommands.ManagerObjects.GetDataObjectChildren(dataObjectId))
            {
                ManagerCommands.ManagerObjects.SetVisibility(dataObjectChild.Id, dataMixerId, newVisibility);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.SetVisibility(dataObjectId, dataMixerId, previousVisibility);
            foreach ((Guid dataObjectChildId, bool visibility) in previousChildrenVisibility)
            {
                ManagerCommands.ManagerObjects.SetVisibility(dataObjectChildId, dataMixerId, visibility);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Makes an object and its children visible on every mixer, after first saving the previous
    /// values for each mixer.
    /// </summary>
    public class ResetObjectVisibility : Command
    {
        Guid dataObjectId;
        /// <summary>
        /// One entry per mixer: the mixer id, the object's own visibility, and the (child id,
        /// visibility) pairs for that mixer.
        /// </summary>
        List<(Guid, bool, List<(Guid, bool)>)> previousVisibilities;

        public ResetObjectVisibility(Guid dataObjectId)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Set " + dataObject.GetSettingName().Value + " Visibile On All Mixers";
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " Visibility On All Mixers";

            this.dataObjectId = dataObjectId;

            previousVisibilities = new List<(Guid, bool, List<(Guid, bool)>)>();
            foreach (DataMixer dataMixer in ManagerCommands.ManagerMixers.Mixers)
            {
                List<(Guid, bool)> previousChildrenVisibility = new List<(Guid, bool)>();
                foreach (DataObject dataObjectChild in ManagerCommands.ManagerObjects.GetDataObjectChildren(dataObjectId))
                {
                    previousChildrenVisibility.Add((dataObjectChild.Id, ManagerCommands.ManagerObjects.GetVisibility(dataObjectChild.Id, dataMixer.Id)));
                }
                // Example: with two mixers and three children, this stores two entries, each
                // holding three child pairs.
                previousVisibilities.Add((dataMixer.Id, ManagerCommands.ManagerObjects.GetVisibility(dataObjectId, dataMixer.Id), previousChildrenVisibility));
            }

            DoCommand();
        }
        public override void DoCommand()
        {
            foreach (DataMixer dataMixer in ManagerCommands.ManagerMixers.Mixers)
            {
                ManagerCommands.ManagerObjects.SetVisibility(dataObjectId, dataMixer.Id, true);
                foreach (DataObject dataObjectChild in ManagerCommands.ManagerObjects.GetDataObjectChildren(dataObjectId))
                {
                    ManagerCommands.ManagerObjects.SetVisibility(dataObjectChild.Id, dataMixer.Id, true);
                }
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            // Item1 is the mixer id, Item2 the object's previous visibility, and Item3 the
            // previous values of its children on that mixer.
            foreach ((Guid, bool, List<(Guid, bool)>) previousVisibility in previousVisibilities)
            {
                ManagerCommands.ManagerObjects.SetVisibility(dataObjectId, previousVisibility.Item1, previousVisibility.Item2);
                foreach ((Guid, bool) previousChildVisibility in previousVisibility.Item3)
                {
                    ManagerCommands.ManagerObjects.SetVisibility(previousChildVisibility.Item1, previousVisibility.Item1, previousChildVisibility.Item2);
                }
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }

    }
    /// <summary>
    /// Assigns a material to one surface of a mesh object. surfaceIndex addresses MaterialIds, and
    /// the previous id on that surface is kept for undo. The object id is expected to resolve to a
    /// DataObjectMesh.
    /// </summary>
    public class SetObjectMaterial : Command
    {
        Guid dataObjectId;
        int surfaceIndex;
        Guid previousDataMaterialId;
        Guid newDataMaterialId;
        public SetObjectMaterial(Guid dataObjectId, int surfaceIndex, Guid dataMaterialId)
        {
            this.dataObjectId = dataObjectId;
            this.surfaceIndex = surfaceIndex;
            DataObjectMesh dataObjectMesh = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId) as DataObjectMesh;
            previousDataMaterialId = dataObjectMesh.MaterialIds[surfaceIndex];
            DataMaterial previousDataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(previousDataMaterialId);
            DataMaterial newDataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId);
            DoCommandName = "Set " + dataObjectMesh.GetSettingName().Value + " material to " + newDataMaterial.GetName();
            UndoCommandName = "Restore " + dataObjectMesh.GetSettingName().Value + " material to " + previousDataMaterial.GetName();

            newDataMaterialId = dataMaterialId;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerObjectsMeshes.SetMaterial(dataObjectId, surfaceIndex, newDataMaterialId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjectsMeshes.SetMaterial(dataObjectId, surfaceIndex, previousDataMaterialId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Creates a new animation on an object when the licence allows animations. Each run, including
    /// a redo, creates a fresh animation and overwrites animationId with its id; undo detaches that
    /// animation from the object.
    /// </summary>
    public class AddAnimation : Command
    {
        Guid dataObjectId;
        Guid animationId;

        public AddAnimation(Guid dataObjectId)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Add animation to " + dataObject.GetSettingName().Value;
            UndoCommandName = "Remove animation from " + dataObject.GetSettingName().Value;

            this.dataObjectId = dataObjectId;

            DoCommand();
        }

        public override void DoCommand()
        {
            if (ManagerCommands.ManagerApplication.DataApplication.AnimationEnable)
            {
                DataAnimation dataAnimation = ManagerCommands.ManagerAnimations.AddAnimation(dataObjectId, null);
                animationId = dataAnimation.Id;
                ManagerCommands.ManagerAnimations.LoadObjectAnimation(dataObjectId, animationId);
                ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
            }
            else
            {
                // The licence refuses animations, so a modal is shown and the command is
                // cancelled.
                ManagerCommands.ManagerUI.ModalBox("Animation can not be added", "Animations disabled in license", false);
                Cancelled = true;
            }
        }


        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjects.RemoveAnimation(dataObjectId, animationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Detaches an animation from an object, and deletes the animation itself when no other object
    /// still uses it. A clone with the original id is kept so undo can restore it, attach it and
    /// load it again. Example: an animation shared by two objects survives when it is removed from
    /// just one of them.
    /// </summary>
    public class RemoveAnimation : Command
    {
        Guid dataObjectId;
        Guid animationId;
        DataAnimation previousAnitamion;

        public RemoveAnimation(Guid dataObjectId, Guid animationId)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Remove animation from " + dataObject.GetSettingName().Value;
            UndoCommandName = "Restore animation to " + dataObject.GetSettingName().Value;

            this.dataObjectId = dataObjectId;
            this.animationId = animationId;
            // The id is copied back onto the clone so the restored animation keeps the id its
            // objects refer to.
            previousAnitamion = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).Clone() as DataAnimation;
            previousAnitamion.Id = animationId;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.RemoveAnimation(dataObjectId, animationId);
            // Deleted only when this was the last object using it.
            if (ManagerCommands.ManagerObjects.GetDataObjectsWithAnimation(animationId).Count == 0)
            {
                ManagerCommands.ManagerAnimations.DeleteAnimation(animationId);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }


        public override void UndoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            ManagerCommands.ManagerAnimations.RestoreAnimation(previousAnitamion);
            dataObject.AddAnimation(animationId);
            ManagerCommands.ManagerAnimations.LoadObjectAnimation(dataObjectId, animationId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);

        }
    }

    /// <summary>
    /// Detaches every animation from an object; undo re-attaches the ids copied from AnimationIds
    /// at construction.
    /// </summary>
    public class RemoveAnimations : Command
    {
        Guid dataObjectId;
        List<Guid> animationIds;

        public RemoveAnimations(Guid dataObjectId)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            DoCommandName = "Remove " + dataObject.GetSettingName().Value + " animations";
            UndoCommandName = "Restore " + dataObject.GetSettingName().Value + " animations";

            // A copy of the id list, so clearing the object's own list does not empty this one.
            animationIds = new List<Guid>(dataObject.AnimationIds);
            this.dataObjectId = dataObjectId;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerObjects.RemoveAnimations(dataObjectId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }


        public override void UndoCommand()
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);
            dataObject.AddAnimations(animationIds);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);

        }
    }
    /// <summary>
    /// Captures a virtual camera's current scene pose into its stored properties. The previous
    /// properties are snapshotted at construction. The first DoCommand pulls values from the scene
    /// object with SetPropertiesFromObject and snapshots the result; a redo reapplies that snapshot
    /// instead of reading the scene again.
    /// </summary>
    public class StoreVirtualCameraProperties : Command
    {
        Guid dataObjectVirtualCameraId;
        List<DataParameter> previousProperties;
        List<DataParameter> newProperties;

        public StoreVirtualCameraProperties(Guid dataObjectVirtualCameraId)
        {
            DataObjectVirtualCamera dataObjectVirtualCamera = ManagerCommands.ManagerObjects.GetDataObject(dataObjectVirtualCameraId) as DataObjectVirtualCamera;

            DoCommandName = "Store " + dataObjectVirtualCamera.GetSettingName().Value + " values ";
            UndoCommandName = "Restore " + dataObjectVirtualCamera.GetSettingName().Value + " values";

            this.dataObjectVirtualCameraId = dataObjectVirtualCameraId;

            previousProperties = new List<DataParameter>();
            newProperties = new List<DataParameter>();

            foreach (DataParameter dataParameter in dataObjectVirtualCamera.Properties)
            {
                DataParameter dataParameterClone = dataParameter.Clone();
                previousProperties.Add(dataParameterClone);
            }

            DoCommand();
        }
        public override void DoCommand()
        {
            DataObjectVirtualCamera dataObjectVirtualCamera = ManagerCommands.ManagerObjects.GetDataObject(dataObjectVirtualCameraId) as DataObjectVirtualCamera;

            // Empty only on the first run.
            if (newProperties.Count == 0)
            {
                dataObjectVirtualCamera.SetPropertiesFromObject();
                foreach (DataParameter dataParameter in dataObjectVirtualCamera.Properties)
                {
                    DataParameter dataParameterClone = dataParameter.Clone();
                    newProperties.Add(dataParameterClone);
                }
            }
            else
            {
                foreach (DataParameter dataParameter in newProperties)
                {
                    dataObjectVirtualCamera.SetProperty(dataParameter);
                }
            }

            // The thumbnail is refreshed after every change, including undo.
            ManagerCommands.ManagerObjectsVirtualCameras.UpdateThumbnail(dataObjectVirtualCamera);

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            DataObjectVirtualCamera dataObjectVirtualCamera = ManagerCommands.ManagerObjects.GetDataObject(dataObjectVirtualCameraId) as DataObjectVirtualCamera;
            foreach (DataParameter dataParameter in previousProperties)
            {
                dataObjectVirtualCamera.SetProperty(dataParameter);
            }

            ManagerCommands.ManagerObjectsVirtualCameras.UpdateThumbnail(dataObjectVirtualCamera);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    #endregion

    #region Material Command

    /// <summary>
    /// Imports a texture from a file. A null result from AddTextureBitmap cancels the command;
    /// otherwise the first id is stored and reused on redo.
    /// </summary>
    public class AddTexture : Command
    {
        string sourceFilePath;
        Guid newTextureId;

        public AddTexture(string sourceFilePath)
        {
            DoCommandName = "Add texture from file " + sourceFilePath;
            UndoCommandName = "Delete texture file " + sourceFilePath;

            this.sourceFilePath = sourceFilePath;

            DoCommand();
        }

        public override void DoCommand()
        {
            DataTextureBitmap dataTextureBitmap = ManagerCommands.ManagerTextures.AddTextureBitmap(sourceFilePath);
            if (dataTextureBitmap == null)
            {
                Cancelled = true;
                return;
            }
            if (newTextureId == Guid.Empty)
            {
                newTextureId = dataTextureBitmap.Id;
            }
            else
            {
                dataTextureBitmap.Id = newTextureId;
            }

            // Loading gets an empty completion callback.
            ManagerCommands.ManagerTextures.LoadTexture(dataTextureBitmap, () => { });
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerTextures.DeleteTexture(newTextureId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Deletes a texture; the bitmap object itself is kept and handed to RestoreTextureBitmap on
    /// undo. The id has to belong to a DataTextureBitmap, since the name is read from the cast
    /// result.
    /// </summary>
    public class DeleteTexture : Command
    {
        DataTextureBitmap previousDataTextureBitmap;
        Guid textureId;
        public DeleteTexture(Guid textureId)
        {
            this.textureId = textureId;
            previousDataTextureBitmap = ManagerCommands.ManagerTextures.GetDataTexture(textureId) as DataTextureBitmap;
            DoCommandName = "Delete texture " + previousDataTextureBitmap.GetName();
            UndoCommandName = "Restore texture " + previousDataTextureBitmap.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerTextures.DeleteTexture(textureId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerTextures.RestoreTextureBitmap(previousDataTextureBitmap);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Creates a new material of a given type and assigns it to one surface. The surface's previous
    /// material id is kept; undo puts it back and deletes the new material. A redo creates another
    /// material and gives it the stored id.
    /// </summary>
    public class AddMaterialToObject : Command
    {
        Guid newDataMaterialId;
        Type dataMaterialType;

        Guid dataObjectId;
        int surfaceIndex;
        Guid previousDataMaterialId;

        public AddMaterialToObject(Type dataMaterialType, Guid dataObjectId, int surfaceIndex)
        {
            newDataMaterialId = Guid.Empty;
            this.dataObjectId = dataObjectId;
            this.surfaceIndex = surfaceIndex;
            this.dataMaterialType = dataMaterialType;
            DataObjectMesh dataObjectMesh = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId) as DataObjectMesh;
            previousDataMaterialId = dataObjectMesh.MaterialIds[surfaceIndex];

            DoCommandName = "Create material " + dataMaterialType + " for object " + dataObjectMesh.GetName();
            UndoCommandName = "Delete new material " + dataMaterialType + " from object " + dataObjectMesh.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            DataMaterial dataMaterial = ManagerCommands.ManagerMaterials.AddDataMaterial(dataMaterialType);
            if (newDataMaterialId == Guid.Empty)
            {
                newDataMaterialId = dataMaterial.Id;
            }
            else
            {
                dataMaterial.Id = newDataMaterialId;
            }
            ManagerCommands.ManagerObjectsMeshes.SetMaterial(dataObjectId, surfaceIndex, newDataMaterialId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjectsMeshes.SetMaterial(dataObjectId, surfaceIndex, previousDataMaterialId);
            ManagerCommands.ManagerMaterials.DeleteMaterial(newDataMaterialId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Copies the material currently on a surface into a new material, loads it and assigns it to
    /// that surface. A redo copies the original material again and gives the copy the stored id;
    /// undo restores the original and deletes the copy.
    /// </summary>
    public class DuplicateMaterialToObject : Command
    {
        Guid newDataMaterialId;

        Guid dataObjectId;
        int surfaceIndex;
        Guid previousDataMaterialId;

        public DuplicateMaterialToObject(Guid dataObjectId, int surfaceIndex)
        {
            newDataMaterialId = Guid.Empty;
            this.dataObjectId = dataObjectId;
            this.surfaceIndex = surfaceIndex;
            DataObjectMesh dataObjectMesh = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId) as DataObjectMesh;
            previousDataMaterialId = dataObjectMesh.MaterialIds[surfaceIndex];
            DataMaterial previousDataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(previousDataMaterialId);
            previousDataMaterialId = dataObjectMesh.MaterialIds[surfaceIndex];

            DoCommandName = "Duplicate material " + previousDataMaterial.GetName() + " for object " + dataObjectMesh.GetName();
            UndoCommandName = "Delete new material " + previousDataMaterial.GetName() + " from object " + dataObjectMesh.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            DataMaterial previousDataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(previousDataMaterialId);
            DataMaterial dataMaterial = ManagerCommands.ManagerMaterials.AddDataMaterial(previousDataMaterial);
            if (newDataMaterialId == Guid.Empty)
            {
                newDataMaterialId = dataMaterial.Id;
            }
            else
            {
                dataMaterial.Id = newDataMaterialId;
            }
            ManagerCommands.ManagerMaterials.LoadMaterial(newDataMaterialId);
            ManagerCommands.ManagerObjectsMeshes.SetMaterial(dataObjectId, surfaceIndex, newDataMaterialId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerObjectsMeshes.SetMaterial(dataObjectId, surfaceIndex, previousDataMaterialId);
            ManagerCommands.ManagerMaterials.DeleteMaterial(newDataMaterialId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Renames a material through its name setting.
    /// </summary>
    public class SetMaterialName : Command
    {
        Guid dataMaterialId;
        string newName;
        string previousName;

        public SetMaterialName(Guid dataMaterialId, string name)
        {
            this.dataMaterialId = dataMaterialId;
            DataMaterial dataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId);

            DoCommandName = "Set " + dataMaterial.GetName() + " name";
            UndoCommandName = "Restore " + dataMaterial.GetName() + " Name";

            previousName = dataMaterial.GetSettingName().Value;
            newName = name;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).GetSettingName().Value = newName;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).GetSettingName().Value = previousName;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Sets one material property, cloning both the old and the new value.
    /// </summary>
    public class SetMaterialProperty : Command
    {
        Guid dataMaterialId;
        DataParameter previousProperty;
        DataParameter newProperty;

        public SetMaterialProperty(Guid dataMaterialId, DataParameter property)
        {
            DoCommandName = "Set Material " + property.Name;
            UndoCommandName = "Restore Material " + property.Name;

            this.dataMaterialId = dataMaterialId;
            previousProperty = ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).GetProperty(property.Name).Clone();
            newProperty = property.Clone();
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).SetProperty(newProperty);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);

        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).SetProperty(previousProperty);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets material properties, either all of them or a given subset. Only the names captured in
    /// previousDataProperties are reset, and undo reapplies those clones.
    /// </summary>
    public class ResetMaterialProperties : Command
    {
        Guid dataMaterialId;
        List<DataParameter> previousDataProperties;

        public ResetMaterialProperties(Guid dataMaterialId)
        {
            this.dataMaterialId = dataMaterialId;
            DataMaterial dataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId);

            DoCommandName = "Reset " + dataMaterial.GetName() + " Properties";
            UndoCommandName = "Restore " + dataMaterial.GetName() + " Properties";

            previousDataProperties = new List<DataParameter>();
            foreach (DataParameter dataParameter in dataMaterial.Properties)
            {
                previousDataProperties.Add(dataMaterial.GetProperty(dataParameter.Name).Clone());
            }

            DoCommand();
        }

        /// <summary>
        /// Subset constructor: only the properties named in the list are snapshotted and reset, so
        /// a list of two parameters resets exactly those two.
        /// </summary>
        public ResetMaterialProperties(Guid dataMaterialId, List<DataParameter> properties)
        {
            this.dataMaterialId = dataMaterialId;
            DataMaterial dataMaterial = ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId);

            DoCommandName = "Reset " + properties.Count.ToString() + "of " + dataMaterial.GetName();
            UndoCommandName = "Restore " + properties.Count.ToString() + "of " + dataMaterial.GetName();

            previousDataProperties = new List<DataParameter>();
            foreach (DataParameter dataParameter in properties)
            {
                DataParameter previousData = ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).GetProperty(dataParameter.Name).Clone();
                previousDataProperties.Add(previousData);
            }
            DoCommand();

        }
        public override void DoCommand()
        {
            foreach (DataParameter dataParameter in previousDataProperties)
            {
                ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).ResetProperty(dataParameter.Name);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);

        }
        public override void UndoCommand()
        {
            foreach (DataParameter dataParameter in previousDataProperties)
            {
                ManagerCommands.ManagerMaterials.GetDataMaterial(dataMaterialId).SetProperty(dataParameter);
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    #endregion

    #region Rendering Settings Commands

    /// <summary>
    /// Creates a custom rendering preset from an existing profile. Each run creates a new preset,
    /// so a redo gets a new id, which undo then deletes.
    /// </summary>
    public class CreateCustomRenderingPresetFromPreset : Command
    {
        DataVolumeProfile dataVolumeProfileSource;
        Guid newCustomPresetId;
        public CreateCustomRenderingPresetFromPreset(DataVolumeProfile dataVolumeProfileSource)
        {
            DoCommandName = "Custom renderering preset From " + dataVolumeProfileSource.GetName();
            UndoCommandName = "Delete custom preset";

            this.dataVolumeProfileSource = dataVolumeProfileSource;

            DoCommand();
        }
        public override void DoCommand()
        {
            newCustomPresetId = ManagerCommands.ManagerRenderSettings.CreateCustomRenderingPresetFromPreset(dataVolumeProfileSource).Id;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DeleteRenderingPreset(newCustomPresetId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Adds a named volume override to a profile. A null result from the manager cancels the
    /// command, though the status message is still shown.
    /// </summary>
    public class AddVolumeOverride : Command
    {
        DataVolumeProfile dataVolumeProfile;
        string volumeOverrideName;
        public AddVolumeOverride(DataVolumeProfile dataVolumeProfile, string volumeOverrideName)
        {
            DoCommandName = "Add Override " + volumeOverrideName;
            UndoCommandName = "Remove Override " + volumeOverrideName;

            this.dataVolumeProfile = dataVolumeProfile;
            this.volumeOverrideName = volumeOverrideName;

            DoCommand();
        }
        public override void DoCommand()
        {
            if (ManagerCommands.ManagerRenderSettings.AddVolumeOverride(dataVolumeProfile, volumeOverrideName) == null)
            {
                Cancelled = true;
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.RemoveVolumeOverride(dataVolumeProfile, volumeOverrideName);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Removes an override by name; undo restores the kept override object.
    /// </summary>
    public class RemoveVolumeOverride : Command
    {
        DataVolumeProfile dataVolumeProfile;
        DataVolumeOverride dataVolumeOverride;
        public RemoveVolumeOverride(DataVolumeProfile dataVolumeProfile, DataVolumeOverride dataVolumeOverride)
        {
            DoCommandName = "Remove Override " + dataVolumeOverride.GetName();
            UndoCommandName = "Restore Override " + dataVolumeOverride.GetName();

            this.dataVolumeProfile = dataVolumeProfile;
            this.dataVolumeOverride = dataVolumeOverride;
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerRenderSettings.RemoveVolumeOverride(dataVolumeProfile, dataVolumeOverride.GetName());
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.RestoreVolumeOverride(dataVolumeProfile, dataVolumeOverride);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one property of a volume override through ManagerRenderSettings, cloning the old and
    /// the new value.
    /// </summary>
    public class SetVolumeOverrideProperty : Command
    {
        DataVolumeProfile dataVolumeProfile;
        DataVolumeOverride dataVolumeOverride;
        DataParameter previousDataParameter;
        DataParameter newDataParameter;
        public SetVolumeOverrideProperty(DataVolumeProfile dataVolumeProfile, DataVolumeOverride dataVolumeOverride, DataParameter dataParameter)
        {
            DoCommandName = "Set Volume Override " + dataParameter.Name;
            UndoCommandName = "Restore Volume Override " + dataParameter.Name;

            this.dataVolumeProfile = dataVolumeProfile;
            this.dataVolumeOverride = dataVolumeOverride;
            previousDataParameter = dataVolumeOverride.GetProperty(dataParameter.Name).Clone();
            newDataParameter = dataParameter.Clone();

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerRenderSettings.SetVolumeOverrideProperty(dataVolumeProfile, dataVolumeOverride, newDataParameter);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.SetVolumeOverrideProperty(dataVolumeProfile, dataVolumeOverride, previousDataParameter);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Resets every property of a volume override and pushes the values to the profile; undo
    /// reapplies each saved property through ManagerRenderSettings.
    /// </summary>
    public class ResetCustomRenderingPresetOverrideProperties : Command
    {
        DataVolumeProfile dataVolumeProfile;
        DataVolumeOverride dataVolumeOverride;
        List<DataParameter> previousDataProperties;

        public ResetCustomRenderingPresetOverrideProperties(DataVolumeProfile dataVolumeProfile, DataVolumeOverride dataVolumeOverride)
        {
            DoCommandName = "Reset " + dataVolumeOverride.GetName() + " Properties";
            UndoCommandName = "Restore " + dataVolumeOverride.GetName() + " Properties";

            this.dataVolumeProfile = dataVolumeProfile;
            this.dataVolumeOverride = dataVolumeOverride;

            previousDataProperties = new List<DataParameter>();
            foreach (DataParameter dataParameter in dataVolumeOverride.Properties)
            {
                previousDataProperties.Add(dataVolumeOverride.GetProperty(dataParameter.Name).Clone());
            }

            DoCommand();
        }
        public override void DoCommand()
        {
            dataVolumeOverride.ResetProperties();
            // The reset values are then written into the profile's underlying VolumeProfile.
            dataVolumeOverride.SetVolumeOverrideProperties(dataVolumeProfile.VolumeProfile);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            foreach (DataParameter dataParameter in previousDataProperties)
            {
                ManagerCommands.ManagerRenderSettings.SetVolumeOverrideProperty(dataVolumeProfile, dataVolumeOverride, dataParameter);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Deletes a rendering preset; undo adds the kept preset back, loads its volume and makes it
    /// the active preset.
    /// </summary>
    public class DeleteCustomRenderingPreset : Command
    {
        DataVolumeProfile previousDataVolumeProfile;
        public DeleteCustomRenderingPreset(Guid dataVolumeProfileId)
        {
            DoCommandName = "Clear Render Quality Settings";
            UndoCommandName = "Restore Render Quality";

            previousDataVolumeProfile = ManagerCommands.ManagerRenderSettings.DataRenderSettings.GetRenderingPreset(dataVolumeProfileId);
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DeleteRenderingPreset(previousDataVolumeProfile.Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.AddRenderingPreset(previousDataVolumeProfile);
            ManagerCommands.ManagerRenderSettings.LoadVolume(previousDataVolumeProfile);
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.RenderingPresetActiveId = previousDataVolumeProfile.Id;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Changes the active rendering preset by id, keeping the id that was active at construction.
    /// </summary>
    public class SetRenderingPreset : Command
    {
        Guid previousRenderingPresetId;
        Guid newRenderingPresetId;

        public SetRenderingPreset(Guid renderingPresetId)
        {
            DoCommandName = "Set Render Quality";
            UndoCommandName = "Restore Render Quality";

            newRenderingPresetId = renderingPresetId;
            previousRenderingPresetId = ManagerCommands.ManagerRenderSettings.DataRenderSettings.RenderingPresetActiveId;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.RenderingPresetActiveId = newRenderingPresetId;

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.RenderingPresetActiveId = previousRenderingPresetId;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Renames a rendering preset; both names are read at construction.
    /// </summary>
    public class SetRenderingPresetName : Command
    {
        Guid dataVolumeProfileId;
        string previousName;
        string newName;

        public SetRenderingPresetName(Guid dataVolumeProfileId, string name)
        {
            DataVolumeProfile dataVolumeProfile = ManagerCommands.ManagerRenderSettings.DataRenderSettings.GetRenderingPreset(dataVolumeProfileId);
            DoCommandName = "Change " + dataVolumeProfile.GetSettingName().Value + " name to " + name;
            UndoCommandName = "Restore " + dataVolumeProfile.GetSettingName().Value + " name";

            this.dataVolumeProfileId = dataVolumeProfileId;
            previousName = dataVolumeProfile.GetSettingName().Value;
            newName = name;
            DoCommand();

        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.GetRenderingPreset(dataVolumeProfileId).GetSettingName().Value = newName;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.GetRenderingPreset(dataVolumeProfileId).GetSettingName().Value = previousName;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one global render setting, cloning both values.
    /// </summary>
    public class SetRenderSetting : Command
    {
        DataParameter previousSetting;
        DataParameter newSetting;
        public SetRenderSetting(DataParameter setting)
        {
            newSetting = setting.Clone();
            previousSetting = ManagerCommands.ManagerRenderSettings.DataRenderSettings.GetSetting(setting.Name).Clone();
            DoCommandName = "Set render setting " + setting.Name;
            UndoCommandName = "Restore render setting " + setting.Name;

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerRenderSettings.DataRenderSettings.SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    #endregion

    #region Inputs Commands

    /// <summary>
    /// Adds an input of a given type while the count is under InputsLimit; NDI and DeckLink inputs
    /// also need their licence flags. The first run keeps the new input's id and a redo reuses it.
    /// Example: with a limit of 4 and four inputs already present, the command is refused and
    /// cancelled.
    /// </summary>
    public class AddInput : Command
    {
        Type dataInputType;
        Guid dataInputGuid;
        public AddInput(Type dataInputType)
        {
            DoCommandName = "Add input " + dataInputType.ToString();
            UndoCommandName = "Remove input " + dataInputType.ToString();
            this.dataInputType = dataInputType;

            DoCommand();
        }

        public override void DoCommand()
        {
            // Each type clause comes down to: not this type, or its flag is set, so other types
            // face only the count limit.
            if (ManagerCommands.ManagerInputs.Inputs.Count < ManagerCommands.ManagerApplication.DataApplication.InputsLimit &&
                (dataInputType != typeof(DataInputNDI) || (dataInputType == typeof(DataInputNDI) && ManagerCommands.ManagerApplication.DataApplication.NdiEnable)) &&
                (dataInputType != typeof(DataInputAvProDeckLink) || (dataInputType == typeof(DataInputAvProDeckLink) && ManagerCommands.ManagerApplication.DataApplication.DeckLinkEnable)))
            {
                DataInput dataInput = ManagerCommands.ManagerInputs.AddInput(dataInputType);

                if (dataInputGuid == Guid.Empty)
                {
                    dataInputGuid = dataInput.Id;
                }
                else
                {
                    dataInput.Id = dataInputGuid;
                }
                // LoadInput reports "Input added" when it finishes, separately from the DoCommand
                // status shown right after.
                ManagerCommands.ManagerInputs.LoadInput(dataInput.Id, () =>
                {
                    ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Input added", false);
                });

                ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Input can not be added", "Maximum number of inputs in license reached", false);
                Cancelled = true;
            }

        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerInputs.DeleteInput(dataInputGuid);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Deletes an input together with its texture source, both looked up at construction; undo adds
    /// both objects back and reloads the input.
    /// </summary>
    public class DeleteInput : Command
    {
        Guid dataInputGuid;
        DataInput dataInput;
        DataTextureInput dataTextureInput;

        public DeleteInput(Guid dataInputGuid)
        {
            dataInput = ManagerCommands.ManagerInputs.GetDataInput(dataInputGuid);
            // The texture that carries this input's image is found by the input's id, and
            // DoCommand later deletes it by its own id.
            dataTextureInput = ManagerCommands.ManagerTextures.GetDataTextureSource(dataInput.Id) as DataTextureInput;

            DoCommandName = "Delete input " + dataInput.GetSettingName().Value;
            UndoCommandName = "Restore input " + dataInput.GetSettingName().Value;

            this.dataInputGuid = dataInputGuid;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerInputs.DeleteInput(dataInputGuid);
            ManagerCommands.ManagerTextures.DeleteTexture(dataTextureInput.Id);

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerInputs.AddInput(dataInput);
            ManagerCommands.ManagerTextures.AddDataTexture(dataTextureInput);
            ManagerCommands.ManagerInputs.LoadInput(dataInputGuid, () => ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Input " + dataInput.GetSettingName().Value + " restored", false));
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Sets one input setting, cloning the old and the new value.
    /// </summary>
    public class SetInputSetting : Command
    {
        Guid dataInputId;
        DataParameter previousSetting;
        DataParameter newSetting;
        public SetInputSetting(Guid dataInputId, DataParameter setting)
        {
            this.dataInputId = dataInputId;
            DataInput dataInput = ManagerCommands.ManagerInputs.GetDataInput(dataInputId);

            newSetting = setting.Clone();
            previousSetting = dataInput.GetSetting(setting.Name).Clone();

            DoCommandName = "Set " + dataInput.GetSettingName().Value + " " + setting.Name;
            UndoCommandName = "Restore " + dataInput.GetSettingName().Value + " " + setting.Name;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerInputs.GetDataInput(dataInputId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerInputs.GetDataInput(dataInputId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    #endregion

    #region Media Players Commands

    /// <summary>
    /// Adds a media player while the count is under MediaPlayersLimit. The first id is kept and
    /// reused on redo, and the limit is checked again on every run.
    /// </summary>
    public class AddMediaPlayer : Command
    {
        Guid newMediaPlayerId;
        public AddMediaPlayer()
        {
            DoCommandName = "Add media player";
            UndoCommandName = "Remove media player ";

            DoCommand();
        }
        public override void DoCommand()
        {
            if (ManagerCommands.ManagerMediaPlayers.MediaPlayers.Count < ManagerCommands.ManagerApplication.DataApplication.MediaPlayersLimit)
            {
                DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.AddMediaPlayer();

                if (newMediaPlayerId == Guid.Empty)
                {
                    newMediaPlayerId = dataMediaPlayer.Id;
                }
                else
                {
                    dataMediaPlayer.Id = newMediaPlayerId;
                }
                ManagerCommands.ManagerMediaPlayers.LoadMediaPlayer(dataMediaPlayer.Id);
                ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Media player can not be added", "Maximum number of media players in license reached", false);
                Cancelled = true;
            }

        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.DeleteMediaPlayer(newMediaPlayerId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Deletes a media player and keeps the same object for RestoreMediaPlayer on undo.
    /// </summary>
    public class DeleteMediaPlayer : Command
    {
        DataMediaPlayer previousMediaPlayer;
        Guid mediaPlayerId;

        public DeleteMediaPlayer(Guid mediaPlayerId)
        {
            this.mediaPlayerId = mediaPlayerId;
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);

            DoCommandName = "Delete media player " + dataMediaPlayer.GetName();
            UndoCommandName = "Restore media player " + dataMediaPlayer.GetName();

            previousMediaPlayer = dataMediaPlayer;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.DeleteMediaPlayer(mediaPlayerId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.RestoreMediaPlayer(previousMediaPlayer);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one media player setting, cloning both values.
    /// </summary>
    public class SetMediaPlayerSetting : Command
    {
        Guid mediaPlayerId;
        DataParameter previousSetting;
        DataParameter newSetting;
        public SetMediaPlayerSetting(Guid mediaPlayerId, DataParameter setting)
        {
            this.mediaPlayerId = mediaPlayerId;
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);

            newSetting = setting.Clone();
            previousSetting = dataMediaPlayer.GetSetting(setting.Name).Clone();

            DoCommandName = "Set " + dataMediaPlayer.GetSettingName().Value + setting.Name;
            UndoCommandName = "Restore " + dataMediaPlayer.GetSettingName().Value + setting.Name;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Appends a clip from a file. Each run adds a fresh clip and stores its id, so undo removes
    /// the clip added by the latest run.
    /// </summary>
    public class AddMediaPlayerClip : Command
    {
        Guid mediaPlayerId;
        Guid clipId;
        string filePath;
        public AddMediaPlayerClip(Guid mediaPlayerId, string filePath)
        {
            this.mediaPlayerId = mediaPlayerId;
            this.filePath = filePath;
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);

            DoCommandName = "Add clip to " + dataMediaPlayer.GetSettingName().Value;
            UndoCommandName = "Remove clip from" + dataMediaPlayer.GetSettingName().Value;

            DoCommand();
        }
        public override void DoCommand()
        {
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);
            clipId = dataMediaPlayer.AddClip(filePath).Id;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);
            dataMediaPlayer.DeleteClip(clipId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Deletes a clip and remembers both the clip and its position, so undo reinserts it at the
    /// same index.
    /// </summary>
    public class DeleteMediaPlayerClip : Command
    {
        Guid mediaPlayerId;
        DataMediaPlayer.Clip clip;
        int clipIndex;
        public DeleteMediaPlayerClip(Guid mediaPlayerId, Guid clipId)
        {
            this.mediaPlayerId = mediaPlayerId;

            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);
            clip = dataMediaPlayer.GetClip(clipId);
            clipIndex = dataMediaPlayer.GetClipIndex(clipId);

            DoCommandName = "Delete clip from " + dataMediaPlayer.GetSettingName().Value;
            UndoCommandName = "Restore clip to " + dataMediaPlayer.GetSettingName().Value;

            DoCommand();
        }
        public override void DoCommand()
        {
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);
            dataMediaPlayer.DeleteClip(clip.Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);
            dataMediaPlayer.RestoreClip(clip, clipIndex);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Moves a clip within the playlist; undo restores the index the clip had at construction.
    /// </summary>
    public class SetMediaPlayerClipIndex : Command
    {
        Guid mediaPlayerId;
        Guid clipId;
        int newIndex;
        int previousIndex;
        public SetMediaPlayerClipIndex(Guid mediaPlayerId, Guid clipId, int index)
        {
            this.mediaPlayerId = mediaPlayerId;
            this.clipId = clipId;
            newIndex = index;
            DataMediaPlayer dataMediaPlayer = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId);
            previousIndex = dataMediaPlayer.GetClipIndex(clipId);

            DoCommandName = "Set clip index to " + index.ToString();
            UndoCommandName = "Restore clip index to " + index.ToString();

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).SetClipIndex(clipId, newIndex);

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).SetClipIndex(clipId, previousIndex);

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one clip setting. The previous value is cloned, and the new parameter is kept as the
    /// caller passed it.
    /// </summary>
    public class SetMediaPlayerClipSetting : Command
    {
        Guid mediaPlayerId;
        Guid clipId;
        DataParameter newSetting;
        DataParameter previousSetting;

        public SetMediaPlayerClipSetting(Guid mediaPlayerId, Guid clipId, DataParameter setting)
        {
            this.mediaPlayerId = mediaPlayerId;
            this.clipId = clipId;
            DataMediaPlayer.Clip clip = ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).GetClip(clipId);
            newSetting = setting;
            previousSetting = clip.GetSetting(setting.Name).Clone();

            DoCommandName = "Set clip setting " + newSetting.Name;
            UndoCommandName = "Restore clip setting " + previousSetting.Name;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).GetClip(clipId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMediaPlayers.GetDataMediaPlayer(mediaPlayerId).GetClip(clipId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    #endregion

    #region Mixers Commands

    /// <summary>
    /// Adds a mixer. The limit is checked only in the constructor, so a redo recreates the mixer
    /// without checking again; the first id is reused on redo.
    /// </summary>
    public class AddMixer : Command
    {
        Guid newDataMixerId;
        public AddMixer()
        {
            DoCommandName = "Add mixer";
            UndoCommandName = "Remove mixer";

            if (ManagerCommands.ManagerMixers.Mixers.Count < ManagerCommands.ManagerApplication.DataApplication.MixersLimit)
            {
                DoCommand();
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Mixer can not be added", "Maximum number of mixers in license reached", false);
                Cancelled = true;
            }
        }
        public override void DoCommand()
        {
            DataMixer dataMixer = ManagerCommands.ManagerMixers.AddMixer();
            if (newDataMixerId == Guid.Empty)
            {
                newDataMixerId = dataMixer.Id;
            }
            else
            {
                dataMixer.Id = newDataMixerId;
            }
            ManagerCommands.ManagerMixers.LoadMixer(dataMixer);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.DeleteMixer(newDataMixerId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Deletes a mixer and keeps the same object for RestoreMixer.
    /// </summary>
    public class DeleteMixer : Command
    {
        DataMixer previousDataMixer;
        Guid dataMixerId;

        public DeleteMixer(Guid dataMixerId)
        {
            this.dataMixerId = dataMixerId;
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);

            DoCommandName = "Remove Virtual Output " + dataMixer.GetSettingName().Value;
            UndoCommandName = "Restore Virtual Output " + dataMixer.GetSettingName().Value;

            previousDataMixer = dataMixer;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMixers.DeleteMixer(dataMixerId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.RestoreMixer(previousDataMixer);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one mixer setting, cloning both values.
    /// </summary>
    public class SetMixerSetting : Command
    {
        Guid dataMixerId;
        DataParameter previousSetting;
        DataParameter newSetting;
        public SetMixerSetting(Guid dataMixerId, DataParameter setting)
        {
            this.dataMixerId = dataMixerId;
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);

            newSetting = setting.Clone();
            previousSetting = dataMixer.GetSetting(setting.Name).Clone();

            DoCommandName = "Set " + dataMixer.GetSettingName().Value + setting.Name;
            UndoCommandName = "Restore " + dataMixer.GetSettingName().Value + setting.Name;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Adds an overlay to a mixer. The first run creates it, and a redo adds the same overlay
    /// object back.
    /// </summary>
    public class AddMixerOverlay : Command
    {
        Guid dataMixerId;
        DataMixer.Overlay newOverlay;

        public AddMixerOverlay(Guid dataMixerId)
        {
            this.dataMixerId = dataMixerId;

            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);

            DoCommandName = "Add overlay to " + dataMixer.GetSettingName().Value;
            UndoCommandName = "Remove overlay from " + dataMixer.GetSettingName().Value;

            DoCommand();
        }

        public override void DoCommand()
        {
            if (newOverlay == null)
            {
                newOverlay = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).AddOverlay();
            }
            else
            {
                ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).AddOverlay(newOverlay);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).DeleteOverlay(newOverlay);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);

        }
    }
    /// <summary>
    /// Removes an overlay found by id; undo adds the same object back through AddOverlay.
    /// </summary>
    public class DeleteMixerOverlay : Command
    {
        Guid dataMixerId;
        DataMixer.Overlay previousOverlay;

        public DeleteMixerOverlay(Guid dataMixerId, Guid overlayId)
        {
            this.dataMixerId = dataMixerId;

            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);
            previousOverlay = dataMixer.Overlays.Find(index => index.Id == overlayId);

            DoCommandName = "Remove overlay from " + dataMixer.GetSettingName().Value;
            UndoCommandName = "Restore overlay to " + dataMixer.GetSettingName().Value;

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).DeleteOverlay(previousOverlay);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).AddOverlay(previousOverlay);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one overlay setting, cloning both values; the overlay is looked up by id on each run.
    /// </summary>
    public class SetMixerOverlaySetting : Command
    {
        Guid dataMixerId;
        Guid overlayId;
        DataParameter previousSetting;
        DataParameter newSetting;

        public SetMixerOverlaySetting(Guid dataMixerId, Guid overlayId, DataParameter setting)
        {
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);

            DoCommandName = "Set " + dataMixer.GetSettingName().Value + " setting " + setting.Name;
            UndoCommandName = "Restore " + dataMixer.GetSettingName().Value + " setting " + setting.Name;

            this.dataMixerId = dataMixerId;
            this.overlayId = overlayId;
            previousSetting = dataMixer.GetOverlay(overlayId).GetSetting(setting.Name).Clone();
            newSetting = setting.Clone();
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).GetOverlay(overlayId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).GetOverlay(overlayId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one overlay property the same way.
    /// </summary>
    public class SetMixerOverlayProperty : Command
    {
        Guid dataMixerId;
        Guid overlayId;
        DataParameter previousProperty;
        DataParameter newProperty;

        public SetMixerOverlayProperty(Guid dataMixerId, Guid overlayId, DataParameter property)
        {
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);

            DoCommandName = "Set " + dataMixer.GetSettingName().Value + " property " + property.Name;
            UndoCommandName = "Restore " + dataMixer.GetSettingName().Value + " property " + property.Name;

            this.dataMixerId = dataMixerId;
            this.overlayId = overlayId;
            previousProperty = dataMixer.GetOverlay(overlayId).GetProperty(property.Name).Clone();
            newProperty = property.Clone();
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).GetOverlay(overlayId).SetProperty(newProperty);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).GetOverlay(overlayId).SetProperty(previousProperty);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Moves an overlay to a new index; undo restores the index read at construction.
    /// </summary>
    public class SetMixerOverlayIndex : Command
    {
        Guid dataMixerId;
        Guid dataOverlayId;
        int newIndex;
        int previousIndex;
        public SetMixerOverlayIndex(Guid dataMixerId, Guid dataOverlayId, int index)
        {
            this.dataMixerId = dataMixerId;
            this.dataOverlayId = dataOverlayId;
            newIndex = index;
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);
            previousIndex = dataMixer.GetOverlayIndex(dataOverlayId);

            DoCommandName = "Set overlay index to " + index.ToString();
            UndoCommandName = "Restore overlay index to " + index.ToString();

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).SetOverlayIndex(dataOverlayId, newIndex);

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId).SetOverlayIndex(dataOverlayId, previousIndex);

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    #endregion

    #region Outputs Commands

    /// <summary>
    /// Adds an output to a mixer. Display outputs are always allowed, while NDI and DeckLink
    /// outputs need their licence flags. If the manager returns an output that is already loaded,
    /// the command is cancelled; otherwise the first id is stored, reused on redo, and the output
    /// is loaded.
    /// </summary>
    public class AddOutput : Command
    {
        Type dataOutputType;
        Guid dataMixerId;
        Guid dataOutputId;

        public AddOutput(Guid dataMixerId, Type dataOutputType)
        {
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataMixerId);
            DoCommandName = "Add output " + dataOutputType.ToString() + " to " + dataMixer.GetName();
            UndoCommandName = "Remove output " + dataOutputType.ToString() + " from " + dataMixer.GetName();

            this.dataMixerId = dataMixerId;
            this.dataOutputType = dataOutputType;
            DoCommand();
        }

        public override void DoCommand()
        {
            if (dataOutputType == typeof(DataOutputDisplay) ||
                (dataOutputType == typeof(DataOutputNDI) && ManagerCommands.ManagerApplication.DataApplication.NdiEnable) ||
                (dataOutputType == typeof(DataOutputAvProDeckLink) && ManagerCommands.ManagerApplication.DataApplication.DeckLinkEnable))
            {
                DataOutput dataOutput = ManagerCommands.ManagerOutputs.AddOutput(dataOutputType, dataMixerId);
                // An output that is already Loaded right after AddOutput is not treated as new,
                // and nothing more is done.
                if (dataOutput.Loaded)
                {
                    Cancelled = true;
                    return;
                }
                if (dataOutputId == Guid.Empty)
                {
                    dataOutputId = dataOutput.Id;
                }
                else
                {
                    dataOutput.Id = dataOutputId;
                }

                ManagerCommands.ManagerOutputs.LoadOutput(dataOutput.Id);

                ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Output can not be added", "Output type is not in license", false);
                Cancelled = true;
            }

        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerOutputs.DeleteOutput(dataOutputId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Deletes an output; undo re-adds the kept object and loads it again by its id.
    /// </summary>
    public class DeleteOutput : Command
    {
        Guid dataOutputId;
        DataOutput previsousDataOutput;

        public DeleteOutput(Guid dataOutputId)
        {

            DataOutput dataOutput = ManagerCommands.ManagerOutputs.GetDataOutput(dataOutputId);
            DataMixer dataMixer = ManagerCommands.ManagerMixers.GetDataMixer(dataOutput.MixerId);
            previsousDataOutput = ManagerCommands.ManagerOutputs.GetDataOutput(dataOutputId);

            DoCommandName = "Delete output " + dataOutput.GetSettingName().Value + " from " + dataMixer.GetName();
            UndoCommandName = "Restore output " + dataOutput.GetSettingName().Value + " to " + dataMixer.GetName();

            this.dataOutputId = dataOutputId;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerOutputs.DeleteOutput(dataOutputId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerOutputs.AddOutput(previsousDataOutput);
            ManagerCommands.ManagerOutputs.LoadOutput(dataOutputId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one output setting, cloning both values.
    /// </summary>
    public class SetOutputSetting : Command
    {
        Guid dataOutputId;
        DataParameter previousSetting;
        DataParameter newSetting;

        public SetOutputSetting(Guid dataOutputId, DataParameter setting)
        {
            this.dataOutputId = dataOutputId;
            DataOutput dataOutput = ManagerCommands.ManagerOutputs.GetDataOutput(dataOutputId);

            newSetting = setting.Clone();
            previousSetting = dataOutput.GetSetting(setting.Name).Clone();

            DoCommandName = "Set " + dataOutput.GetSettingName().Value + setting.Name;
            UndoCommandName = "Restore " + dataOutput.GetSettingName().Value + setting.Name;

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerOutputs.GetDataOutput(dataOutputId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerOutputs.GetDataOutput(dataOutputId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }

    }

    #endregion

    #region Control Panel Commands
    /// <summary>
    /// Adds a control panel item of a type. Each run creates a new item and stores its id, which
    /// undo removes from whichever layout is current at that time.
    /// </summary>
    public class AddControlPanelItem : Command
    {
        Guid itemId;
        Type itemType;
        public AddControlPanelItem(Type itemType)
        {
            DoCommandName = "Add " + itemType.ToString();
            UndoCommandName = "Remove " + itemType.ToString();
            this.itemType = itemType;
            DoCommand();
        }
        public override void DoCommand()
        {
            itemId = ManagerCommands.ManagerControlPanel.AddItem(itemType).Id;
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().DeleteItem(itemId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Deletes an item from the current layout, keeping the item and its index so undo restores it
    /// in the same place.
    /// </summary>
    public class DeleteControlPanelItem : Command
    {
        Guid itemId;
        DataControlPanelItem itemDeleted;
        int itemIndex;
        public DeleteControlPanelItem(Guid itemId)
        {
            DataControlPanelItem item = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(itemId);
            itemIndex = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItemIndex(itemId);

            DoCommandName = "Delete " + item.GetName();
            UndoCommandName = "Restore " + item.GetName();

            this.itemId = itemId;
            this.itemDeleted = item;
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerControlPanel.DeleteItem(itemId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerControlPanel.RestoreItem(itemDeleted, itemIndex);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Sets one setting of an item in the current layout, cloning both values.
    /// </summary>
    public class SetControlPanelItemSetting : Command
    {
        Guid dataControlPanelItemId;
        DataParameter previousSetting;
        DataParameter newSetting;

        public SetControlPanelItemSetting(Guid dataControlPanelItemId, DataParameter setting)
        {
            DoCommandName = "Set control panel setting " + setting.Name;
            UndoCommandName = "Restore control panel setting" + setting.Name;

            this.dataControlPanelItemId = dataControlPanelItemId;
            DataControlPanelItem dataControlPanelItem = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId);

            previousSetting = dataControlPanelItem.GetSetting(setting.Name).Clone();
            newSetting = setting.Clone();
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Moves an item down in the current layout; undo moves it back up.
    /// </summary>
    public class MoveControlPanelItemDown : Command
    {
        Guid dataControlPanelItemId;
        public MoveControlPanelItemDown(Guid dataControlPanelItemId)
        {
            this.dataControlPanelItemId = dataControlPanelItemId;

            DataControlPanelItem dataControlPanelItem = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId);

            DoCommandName = "Move control panel down " + dataControlPanelItem.GetName();
            UndoCommandName = "Move control panel up" + dataControlPanelItem.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().MoveItemDown(dataControlPanelItemId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().MoveItemUp(dataControlPanelItemId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Mirror of MoveControlPanelItemDown: it moves the item up, and undo moves it down.
    /// </summary>
    public class MoveControlPanelItemUp : Command
    {
        Guid dataControlPanelItemId;
        public MoveControlPanelItemUp(Guid dataControlPanelItemId)
        {
            this.dataControlPanelItemId = dataControlPanelItemId;

            DataControlPanelItem dataControlPanelItem = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId);

            DoCommandName = "Move control panel down " + dataControlPanelItem.GetName();
            UndoCommandName = "Move control panel up" + dataControlPanelItem.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().MoveItemUp(dataControlPanelItemId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerControlPanel.GetCurrentLayout().MoveItemDown(dataControlPanelItemId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Adds a command line to a macro item. When no parameter is given, the macro creates one and a
    /// clone of it is kept; each later run restores that parameter instead. When an existing
    /// parameter is given, even the first run restores it. Undo deletes the command by the stored
    /// parameter's id.
    /// </summary>
    public class AddMacroCommand : Command
    {
        Guid dataControlPanelItemId;
        public string command;
        DataParameterString dataParameterStringCommand;
        public AddMacroCommand(Guid dataControlPanelItemId, DataParameterString dataParameterStringCommand)
        {
            this.dataControlPanelItemId = dataControlPanelItemId;
            this.dataParameterStringCommand = dataParameterStringCommand;
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            DoCommandName = "Add macro command to " + dataControlPanelTriggerMacro.GetName();
            UndoCommandName = "Delete macro command from " + dataControlPanelTriggerMacro.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            if (dataParameterStringCommand == null)
            {
                // AddCommand receives null here, since this branch runs only when
                // dataParameterStringCommand is null; the clone becomes what a redo restores.
                dataParameterStringCommand = dataControlPanelTriggerMacro.AddCommand(dataParameterStringCommand).Clone() as DataParameterString;
            }
            else dataControlPanelTriggerMacro.RestoreCommand(dataParameterStringCommand);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            dataControlPanelTriggerMacro.DeleteCommand(dataParameterStringCommand.Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Replaces one macro command line. The line with the same id is read from the macro at
    /// construction, and both versions are cloned.
    /// </summary>
    public class SetMacroCommand : Command
    {
        Guid dataControlPanelItemId;
        public string command;
        DataParameterString previousDataParameterStringCommand;
        DataParameterString newDataParameterStringCommand;

        public SetMacroCommand(Guid dataControlPanelItemId, DataParameterString dataParameterStringCommand)
        {
            this.dataControlPanelItemId = dataControlPanelItemId;
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            previousDataParameterStringCommand = dataControlPanelTriggerMacro.GetCommand(dataParameterStringCommand.Id).Clone() as DataParameterString;
            newDataParameterStringCommand = dataParameterStringCommand.Clone() as DataParameterString;
            DoCommandName = "Set macro command to " + dataControlPanelTriggerMacro.GetName();
            UndoCommandName = "Restore macro command from " + dataControlPanelTriggerMacro.GetName();

            DoCommand();
        }

        public override void DoCommand()
        {
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            dataControlPanelTriggerMacro.SetCommand(newDataParameterStringCommand);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            dataControlPanelTriggerMacro.SetCommand(previousDataParameterStringCommand);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    /// <summary>
    /// Deletes one macro command line by id, keeping a clone of the line for RestoreCommand. A
    /// missing line shows a modal and cancels the command.
    /// </summary>
    public class DeleteMacroCommand : Command
    {
        Guid dataControlPanelItemId;
        public Guid dataParameterId;
        DataParameterString previousDataParameterCommand;
        public DeleteMacroCommand(Guid dataControlPanelItemId, Guid dataParameterId)
        {
            this.dataControlPanelItemId = dataControlPanelItemId;
            this.dataParameterId = dataParameterId;
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;

            DataParameterString dataParameterString = dataControlPanelTriggerMacro.GetCommand(dataParameterId);
            if (dataParameterString != null)
            {
                previousDataParameterCommand = dataParameterString.Clone() as DataParameterString;
                DoCommandName = "Delete macro command from " + dataControlPanelTriggerMacro.GetName();
                UndoCommandName = "Restore macro command to " + dataControlPanelTriggerMacro.GetName();

                DoCommand();
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Command can not be deleted", "Command not found", false);
                Cancelled = true;
            }
        }

        public override void DoCommand()
        {
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            dataControlPanelTriggerMacro.DeleteCommand(previousDataParameterCommand.Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            DataControlPanelTriggerMacro dataControlPanelTriggerMacro = ManagerCommands.ManagerControlPanel.GetCurrentLayout().GetItem(dataControlPanelItemId) as DataControlPanelTriggerMacro;
            dataControlPanelTriggerMacro.RestoreCommand(previousDataParameterCommand);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    #endregion

    #region Addressables Commands

    /// <summary>
    /// Adds a library item to the project. It is refused while ManagerAddressables is loading, or
    /// when an addressable with the same id is already present; each refusal shows a modal and sets
    /// Cancelled.
    /// </summary>
    public class AddAddressable : Command
    {
        DataAddressable dataAddressable;

        public AddAddressable(DataAddressable dataAddressable)
        {
            DoCommandName = "Add addressable " + dataAddressable.GetName();
            UndoCommandName = "Remove addressable" + dataAddressable.GetName();

            this.dataAddressable = dataAddressable;

            if (!ManagerCommands.ManagerAddressables.IsLoading)
            {
                if (ManagerCommands.ManagerAddressables.GetDataAddressable(dataAddressable.Id) == null)
                {
                    DoCommand();
                }
                else
                {
                    ManagerCommands.ManagerUI.ModalBox("Library error", "Object is already in project", false);
                    Cancelled = true;
                }
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Library busy", "Object is loading", false);
                Cancelled = true;
            }
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerAddressables.AddAddressable(dataAddressable);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        /// <summary>
        /// Undo goes through the object system rather than ManagerAddressables and deletes the
        /// group object linked to this addressable's id.
        /// </summary>
        public override void UndoCommand()
        {
            // Deleting the set's group deletes the set too
            ManagerCommands.ManagerObjects.DeleteObject(ManagerCommands.ManagerObjectsGroups.GetAddressableDataObjectGroup(dataAddressable.Id).Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Removes a library item; a clone is kept for RestoreAddressable on undo.
    /// </summary>
    public class DeleteAddressable : Command
    {
        DataAddressable previousDataAddressable;
        Guid dataAddressableId;

        public DeleteAddressable(Guid dataAddressableId)
        {
            this.dataAddressableId = dataAddressableId;
            DataAddressable dataAddressable = ManagerCommands.ManagerAddressables.GetDataAddressable(dataAddressableId);

            DoCommandName = "Remove addressable " + dataAddressable.GetName();
            UndoCommandName = "Restore addressable " + dataAddressable.GetName();

            previousDataAddressable = dataAddressable.Clone() as DataAddressable;

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAddressables.DeleteAddressable(dataAddressableId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAddressables.RestoreAddressable(previousDataAddressable);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    #endregion

    #region Animation Commands

    /// <summary>
    /// Sets one animation setting; the status texts use the animation's "name" setting.
    /// </summary>
    public class SetAnimationSetting : Command
    {
        Guid animationId;
        DataParameter previousSetting;
        DataParameter newSetting;

        public SetAnimationSetting(Guid animationId, DataParameter setting)
        {
            DataAnimation animation = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId);
            DoCommandName = "Set animation " + (animation.GetSetting("name") as DataParameterString).Value + " " + setting.Name;
            UndoCommandName = "Restore animation " + (animation.GetSetting("name") as DataParameterString).Value + " " + setting.Name;

            this.animationId = animationId;
            previousSetting = animation.GetSetting(setting.Name).Clone();
            newSetting = setting.Clone();
            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets a whole animation; a clone taken first is handed to Restore on undo.
    /// </summary>
    public class ResetAnimation : Command
    {
        Guid animationId;
        DataAnimation previousAnimation;

        public ResetAnimation(Guid animationId)
        {
            this.animationId = animationId;
            DataAnimation dataAnimation = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId);
            DoCommandName = "Reset animation " + (dataAnimation.GetSetting("name") as DataParameterString).Value;
            UndoCommandName = "Restore animation" + (dataAnimation.GetSetting("name") as DataParameterString).Value;
            previousAnimation = dataAnimation.Clone() as DataAnimation;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).Reset();
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).Restore(previousAnimation);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets every setting of an animation in place; clones taken first are set back on undo.
    /// </summary>
    public class ResetAnimationSettings : Command
    {
        Guid animationId;
        List<DataParameter> previousSettings;
        public ResetAnimationSettings(Guid animationId)
        {
            this.animationId = animationId;
            DataAnimation dataAnimation = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId);
            DoCommandName = "Reset animation " + (dataAnimation.GetSetting("name") as DataParameterString).Value + " settings";
            UndoCommandName = "Restore animation " + (dataAnimation.GetSetting("name") as DataParameterString).Value + " settings";

            previousSettings = new List<DataParameter>();
            foreach (DataParameter dataParameter in dataAnimation.Settings)
            {
                DataParameter dataParameterCopy = dataParameter.Clone();
                previousSettings.Add(dataParameterCopy);
            }

            DoCommand();
        }

        public override void DoCommand()
        {
            DataAnimation dataAnimation = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId);
            foreach (DataParameter dataParameter in dataAnimation.Settings)
            {
                dataParameter.Reset();
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            DataAnimation dataAnimation = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId);
            foreach (DataParameter dataParameter in previousSettings)
            {
                dataAnimation.SetSetting(dataParameter);
            }
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Adds a key frame at a given time for one animated property of an object. The first run
    /// creates it, passes it to StoreKeyFrame and keeps a clone with the same id. A redo restores
    /// that clone instead of creating a new key frame, and undo deletes the key frame by that id.
    /// </summary>
    public class AddKeyFrame : Command
    {
        Guid animationId;
        string animatedPropertyName;
        Guid dataObjectId;
        float time;

        DataKeyFrame dataKeyFrame;

        public AddKeyFrame(Guid animationId, string animatedPropertyName, Guid dataObjectId, float time)
        {
            DataAnimation dataAnimation = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId);
            DoCommandName = "Add key frame to " + (dataAnimation.GetSetting("name") as DataParameterString).Value;
            UndoCommandName = "Remove key frame from " + (dataAnimation.GetSetting("name") as DataParameterString).Value;

            this.animationId = animationId;
            this.dataObjectId = dataObjectId;
            this.animatedPropertyName = animatedPropertyName;
            this.time = time;

            DoCommand();
        }

        public override void DoCommand()
        {
            if (dataKeyFrame == null)
            {
                // This local shadows the field, so inside this block dataKeyFrame is the newly
                // added key frame and this.dataKeyFrame is the stored clone.
                DataKeyFrame dataKeyFrame = ManagerCommands.ManagerAnimations.AddKeyFrame(animationId, animatedPropertyName, dataObjectId, time);
                ManagerCommands.ManagerAnimations.StoreKeyFrame(animationId, animatedPropertyName, dataKeyFrame.Id, dataObjectId);

                this.dataKeyFrame = dataKeyFrame.Clone() as DataKeyFrame;
                // The id is copied onto the clone so that undo and redo address the same key
                // frame.
                this.dataKeyFrame.Id = dataKeyFrame.Id;
            }
            else
            {
                ManagerCommands.ManagerAnimations.RestoreKeyFrame(animationId, animatedPropertyName, dataKeyFrame, dataObjectId);
            }

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).DeleteKeyFrame(dataKeyFrame.Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Runs StoreKeyFrame on an existing key frame and keeps a clone of the key frame from before
    /// the store, for undo. A missing key frame cancels the command.
    /// </summary>
    public class StoreKeyFrame : Command
    {
        Guid animationId;
        string animatedPropertyName;
        Guid keyFrameId;
        Guid dataObjectId;

        DataKeyFrame previousKeyFrame;

        public StoreKeyFrame(Guid animationId, string animatedPropertyName, Guid keyFrameId, Guid dataObjectId)
        {
            DataAnimation.AnimatedProperty animatedProperty = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName);
            DoCommandName = "Store Key frame to " + animatedPropertyName;
            UndoCommandName = "Restore Key frame to " + animatedPropertyName;

            this.animationId = animationId;
            this.animatedPropertyName = animatedPropertyName;
            this.keyFrameId = keyFrameId;
            this.dataObjectId = dataObjectId;

            if (animatedProperty.GetKeyFrame(keyFrameId) != null)
            {
                previousKeyFrame = animatedProperty.GetKeyFrame(keyFrameId).Clone() as DataKeyFrame;

                DoCommand();
            }
            else
            {
                Cancelled = true;
            }
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.StoreKeyFrame(animationId, animatedPropertyName, keyFrameId, dataObjectId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.RestoreKeyFrame(animationId, animatedPropertyName, previousKeyFrame);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Changes a key frame's time; the old time is read at construction.
    /// </summary>
    public class SetKeyFrameTime : Command
    {
        Guid animationId;
        string animatedPropertyName;
        Guid keyFrameId;
        float previousTime;
        float newTime;

        public SetKeyFrameTime(Guid animationId, string animatedPropertyName, Guid keyFrameId, float time)
        {
            DataKeyFrame dataKeyFrame = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId);
            previousTime = dataKeyFrame.GetTime();

            DoCommandName = "Set key frame time to " + time.ToString();
            UndoCommandName = "Restore key frame time to " + previousTime.ToString();

            this.animationId = animationId;
            this.animatedPropertyName = animatedPropertyName;
            this.keyFrameId = keyFrameId;
            newTime = time;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).SetKeyFrameTime(keyFrameId, newTime);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).SetKeyFrameTime(keyFrameId, previousTime);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Sets one key frame setting, cloning both values.
    /// </summary>
    public class SetKeyFrameSetting : Command
    {
        Guid animationId;
        string animatedPropertyName;
        Guid keyFrameId;
        DataParameter previousValue;
        DataParameter newValue;

        public SetKeyFrameSetting(Guid animationId, string animatedPropertyName, Guid keyFrameId, DataParameter setting)
        {
            DataKeyFrame dataKeyFrame = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId);

            DoCommandName = "Set key frame " + setting.Name;
            UndoCommandName = "Restore key frame " + setting.Name;

            this.animationId = animationId;
            this.animatedPropertyName = animatedPropertyName;
            this.keyFrameId = keyFrameId;
            this.previousValue = dataKeyFrame.GetSetting(setting.Name).Clone();
            this.newValue = setting.Clone();
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId).SetSetting(newValue);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId).SetSetting(previousValue);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Changes a key frame's value. SetValue writes into the existing Value parameter, and both the
    /// old and new values are clones.
    /// </summary>
    public class SetKeyFrameValue : Command
    {
        Guid animationId;
        string animatedPropertyName;
        Guid keyFrameId;
        DataParameter previousValue;
        DataParameter newValue;

        public SetKeyFrameValue(Guid animationId, string animatedPropertyName, Guid keyFrameId, DataParameter value)
        {
            DataKeyFrame dataKeyFrame = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId);

            DoCommandName = "Set Key frame " + value.Name;
            UndoCommandName = "Restore key frame " + value.Name;

            this.animationId = animationId;
            this.animatedPropertyName = animatedPropertyName;
            this.keyFrameId = keyFrameId;
            this.previousValue = dataKeyFrame.Value.Clone();
            this.newValue = value.Clone();
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId).Value.SetValue(newValue);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId).Value.SetValue(previousValue);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Resets one key frame; a clone taken first is passed to Restore on undo.
    /// </summary>
    public class ResetKeyFrame : Command
    {
        Guid animationId;
        string animatedPropertyName;
        Guid keyFrameId;
        DataKeyFrame previousKeyFrame;

        public ResetKeyFrame(Guid animationId, string animatedPropertyName, Guid keyFrameId)
        {
            DataAnimation.AnimatedProperty animatedProperty = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName);

            DoCommandName = "Reset key frame";
            UndoCommandName = "Restore key frame";

            this.animationId = animationId;
            this.animatedPropertyName = animatedPropertyName;
            this.keyFrameId = keyFrameId;
            previousKeyFrame = animatedProperty.GetKeyFrame(keyFrameId).Clone() as DataKeyFrame;

            DoCommand();
        }
        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId).Reset();
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).GetKeyFrame(keyFrameId).Restore(previousKeyFrame);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Deletes a key frame; the key frame object itself is kept and passed to RestoreKeyFrame on
    /// undo.
    /// </summary>
    public class DeleteKeyFrame : Command
    {
        Guid animationId;
        string animatedPropertyName;
        DataKeyFrame keyFrame;

        public DeleteKeyFrame(Guid animationId, string animatedPropertyName, Guid keyFrameId)
        {
            DataAnimation.AnimatedProperty animatedProperty = ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName);

            DoCommandName = "Delete key frame";
            UndoCommandName = "Restore key frame";

            this.animationId = animationId;
            this.animatedPropertyName = animatedPropertyName;
            keyFrame = animatedProperty.GetKeyFrame(keyFrameId);

            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).DeleteKeyFrame(keyFrame.Id);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerAnimations.GetDataAnimation(animationId).GetAnimatedProperty(animatedPropertyName).RestoreKeyFrame(keyFrame);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }
    #endregion

    #region Links Commands

    /// <summary>
    /// Adds a link of linkType to a named property of an item; the first id is kept and reused on
    /// redo.
    /// </summary>
    public class AddLink : Command
    {
        Guid dataItemId;
        string propertyName;
        Type linkType;
        Guid newDataLinkId;

        public AddLink(Guid dataItemId, string propertyName, Type linkType)
        {
            DoCommandName = "Add link to " + propertyName;
            UndoCommandName = "Remove link from " + propertyName;

            this.dataItemId = dataItemId;
            this.propertyName = propertyName;
            this.linkType = linkType;
            DoCommand();
        }
        public override void DoCommand()
        {
            DataLink dataLink = ManagerCommands.ManagerLinks.AddLink(dataItemId, propertyName, linkType);
            if (newDataLinkId == Guid.Empty)
            {
                newDataLinkId = dataLink.Id;
            }
            else
            {
                dataLink.Id = newDataLinkId;
            }
            ManagerCommands.ManagerLinks.LoadLink(dataLink);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerLinks.DeleteLink(newDataLinkId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Removes a link; undo restores a clone that carries the original id.
    /// </summary>
    public class DeleteLink : Command
    {
        DataLink previousDataLink;
        Guid dataLinkId;
        public DeleteLink(Guid dataLinkId)
        {
            this.dataLinkId = dataLinkId;
            DataLink dataLink = ManagerCommands.ManagerLinks.GetDataLink(dataLinkId);

            DoCommandName = "Remove link from " + dataLink.GetName();
            UndoCommandName = "Restore link to " + dataLink.GetName();

            previousDataLink = dataLink.Clone() as DataLink;
            previousDataLink.Id = dataLinkId;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerLinks.DeleteLink(dataLinkId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerLinks.RestoreLink(previousDataLink);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Replaces the link on an item's property with a new one of linkType, keeping the old link's
    /// id. Undo deletes the replacement and restores the saved clone. When no link exists on that
    /// property, the command shows a modal and is cancelled.
    /// </summary>
    public class ChangeLink : Command {
        Guid dataLinkId;
        Guid dataItemId;
        string propertyName;
        Type linkType;
        DataLink previousDataLink;

        public ChangeLink(Guid dataItemId, string propertyName, Type linkType) {
            this.dataItemId = dataItemId;
            this.propertyName = propertyName;
            this.linkType = linkType;

            DataLink dataLink = ManagerCommands.ManagerLinks.GetDataLink(dataItemId, propertyName);
            if (dataLink != null)
            {
                this.dataLinkId = dataLink.Id;
                previousDataLink = dataLink.Clone() as DataLink;
                previousDataLink.Id = dataLink.Id;

                DoCommandName = "Change " + previousDataLink.GetName();
                UndoCommandName = "Restore " + previousDataLink.GetName();

                DoCommand();
            }
            else
            {
                ManagerCommands.ManagerUI.ModalBox("Link can not be changed", "Link does not exist", false);
                Cancelled = true;
            }
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerLinks.DeleteLink(dataLinkId);
            DataLink dataLink = ManagerCommands.ManagerLinks.AddLink(dataItemId, propertyName, linkType);
            // The new link takes the old id, so undo can delete it by that id before restoring the
            // clone.
            dataLink.Id = previousDataLink.Id;
            ManagerCommands.ManagerLinks.LoadLink(dataLink);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerLinks.DeleteLink(previousDataLink.Id);
            ManagerCommands.ManagerLinks.RestoreLink(previousDataLink);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Sets one link setting, cloning both values.
    /// </summary>
    public class SetLinkSetting : Command
    {
        Guid dataLinkId;
        DataParameter previousSetting;
        DataParameter newSetting;

        public SetLinkSetting(Guid dataLinkId, DataParameter setting)
        {
            this.dataLinkId = dataLinkId;
            DataLink dataLink = ManagerCommands.ManagerLinks.GetDataLink(dataLinkId);

            newSetting = setting.Clone();
            previousSetting = dataLink.GetSetting(setting.Name).Clone();

            DoCommandName = "Set " + dataLink.GetName() + " " + setting.Name;
            UndoCommandName = "Restore " + dataLink.GetName() + " " + setting.Name;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerLinks.GetDataLink(dataLinkId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerLinks.GetDataLink(dataLinkId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    #endregion

    #region Tracking Commands

    /// <summary>
    /// Adds a tracking of a type to an object; the first id is kept and reused on redo.
    /// </summary>
    public class AddTracking : Command
    {
        Guid dataObjectId;
        Type trackingType;
        Guid newDataTrackingId;
        public AddTracking(Guid dataObjectId, Type trackingType)
        {
            DataObject dataObject = ManagerCommands.ManagerObjects.GetDataObject(dataObjectId);

            DoCommandName = "Add tracking to " + dataObject.GetName();
            UndoCommandName = "Remove tracking from " + dataObject.GetName();

            this.dataObjectId = dataObjectId;
            this.trackingType = trackingType;
            DoCommand();
        }

        public override void DoCommand()
        {
            DataTracking dataTracking = ManagerCommands.ManagerTrackings.AddTracking(dataObjectId, trackingType);
            if (newDataTrackingId == Guid.Empty)
            {
                newDataTrackingId = dataTracking.Id;
            }
            else
            {
                dataTracking.Id = newDataTrackingId;
            }
            ManagerCommands.ManagerTrackings.LoadTracking(dataTracking);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }
        public override void UndoCommand()
        {
            ManagerCommands.ManagerTrackings.DeleteTracking(newDataTrackingId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Removes a tracking; undo restores a clone that carries the original id.
    /// </summary>
    public class DeleteTracking : Command
    {
        Guid dataTrackingId;
        DataTracking previousDataTracking;
        public DeleteTracking(Guid dataTrackingId)
        {
            this.dataTrackingId = dataTrackingId;
            DataTracking dataTracking = ManagerCommands.ManagerTrackings.GetDataTracking(dataTrackingId);

            DoCommandName = "Remove tracking " + dataTracking.GetName();
            UndoCommandName = "Restore tracking " + dataTracking.GetName();

            previousDataTracking = dataTracking.Clone() as DataTracking;
            previousDataTracking.Id = dataTracking.Id;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerTrackings.DeleteTracking(dataTrackingId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerTrackings.RestoreTracking(previousDataTracking);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Sets one tracking setting, cloning both values.
    /// </summary>
    public class SetTrackingSetting : Command
    {
        Guid dataTrackingId;
        DataParameter previousSetting;
        DataParameter newSetting;
        public SetTrackingSetting(Guid dataTrackingId, DataParameter setting)
        {
            this.dataTrackingId = dataTrackingId;
            DataTracking dataTracking = ManagerCommands.ManagerTrackings.GetDataTracking(dataTrackingId);

            newSetting = setting.Clone();
            previousSetting = dataTracking.GetSetting(setting.Name).Clone();

            DoCommandName = "Set " + dataTracking.GetName() + " " + setting.Name;
            UndoCommandName = "Restore " + dataTracking.GetName() + " " + setting.Name;
            DoCommand();
        }

        public override void DoCommand()
        {
            ManagerCommands.ManagerTrackings.GetDataTracking(dataTrackingId).SetSetting(newSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            ManagerCommands.ManagerTrackings.GetDataTracking(dataTrackingId).SetSetting(previousSetting);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Edits one point of a tracking parameter's response curve. Points are float arrays of three
    /// values, and the third value, truncated to int, is what GetPointIndex uses to find the entry
    /// to replace. Both the old and the new arrays are copied, so later edits to the caller's array
    /// do not leak in. Example: a new point {0.2, 0.8, 3} replaces the entry that GetPointIndex(3)
    /// returns.
    /// </summary>
    public class SetTrackingResponseCurvePoints : Command
    {
        Guid dataTrackingId;
        int trackingParameterIndex;
        float[] previousPoint;
        float[] newPoint;

        public SetTrackingResponseCurvePoints(Guid dataTrackingId, int trackingParameterIndex, float[] point)
        {
            this.dataTrackingId = dataTrackingId;
            this.trackingParameterIndex = trackingParameterIndex;
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, this.trackingParameterIndex);
            int pointId = trackingParameter.ResponseCurve.GetPointIndex((int)point[2]);
            this.previousPoint = new float[] { trackingParameter.ResponseCurve.Value[pointId][0], trackingParameter.ResponseCurve.Value[pointId][1], trackingParameter.ResponseCurve.Value[pointId][2] };
            this.newPoint = new float[] { point[0], point[1], point[2] };

            DoCommandName = "Set " + trackingParameter.Label + " response curve point";
            UndoCommandName = "Restore " + trackingParameter.Label + "  response curve point";

            DoCommand();
        }

        public override void DoCommand()
        {
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);
            int pointId = trackingParameter.ResponseCurve.GetPointIndex((int)newPoint[2]);

            // A fresh array is stored, so the kept newPoint is not shared with the curve;
            // OnValueChanged then announces the change.
            trackingParameter.ResponseCurve.Value[pointId] = new float[] { newPoint[0], newPoint[1], newPoint[2] };
            trackingParameter.ResponseCurve.OnValueChanged();
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);
        }

        public override void UndoCommand()
        {
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);
            int pointId = trackingParameter.ResponseCurve.GetPointIndex((int)previousPoint[2]);

            trackingParameter.ResponseCurve.Value[pointId] = new float[] { previousPoint[0], previousPoint[1], previousPoint[2] };
            trackingParameter.ResponseCurve.OnValueChanged();

            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Adds a response curve point. The id returned by AddResponseCurvePoint is what undo deletes,
    /// and each redo stores the id of the point it added.
    /// </summary>
    public class AddTrackingResponseCurvePoint : Command
    {
        Guid dataTrackingId;
        int trackingParameterIndex;
        float[] newCurvePoint;
        int newCurvePointId;

        public AddTrackingResponseCurvePoint(Guid dataTrackingId, int trackingParameterIndex, float[] curvePoint)
        {
            this.dataTrackingId = dataTrackingId;
            this.trackingParameterIndex = trackingParameterIndex;
            this.newCurvePoint = curvePoint;
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);

            DoCommandName = "Add curve point to " + trackingParameter.Name;
            UndoCommandName = "Delete curve point from " + trackingParameter.Name;
            DoCommand();
        }

        public override void DoCommand()
        {
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);
            newCurvePointId = trackingParameter.AddResponseCurvePoint(newCurvePoint);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);

        }

        public override void UndoCommand()
        {
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);
            trackingParameter.DeleteResponseCurvePoint(newCurvePointId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }

    /// <summary>
    /// Deletes a response curve point by id. The same pointId also serves as the index into Value
    /// when the point is saved for undo, and undo adds that saved array back.
    /// </summary>
    public class DeleteTrackingResponseCurvePoint : Command
    {
        Guid dataTrackingId;
        int trackingParameterIndex;
        float[] previousCurvePoint;
        int pointId;

        public DeleteTrackingResponseCurvePoint(Guid dataTrackingId, int trackingParameterIndex, int pointId)
        {
            this.dataTrackingId = dataTrackingId;
            this.trackingParameterIndex = trackingParameterIndex;
            this.pointId = pointId;
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);

            DoCommandName = "Delete curve point from " + trackingParameter.Label;
            UndoCommandName = "Restore curve point to " + trackingParameter.Label;
            previousCurvePoint = trackingParameter.ResponseCurve.Value[pointId];
            DoCommand();
        }

        public override void DoCommand()
        {
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);
            trackingParameter.DeleteResponseCurvePoint(pointId);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(DoCommandName, false);

        }

        public override void UndoCommand()
        {
            DataTracking.TrackingParameter trackingParameter = ManagerCommands.ManagerTrackings.GetTrackingParameter(dataTrackingId, trackingParameterIndex);
            trackingParameter.AddResponseCurvePoint(previousCurvePoint);
            ManagerCommands.ManagerUI.MainWindow.StatusDisplay.DisplayMessage(UndoCommandName, false);
        }
    }


    #endregion



    #endregion
}
