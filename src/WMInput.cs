using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Input handler that should hold every single input and handle it accordingly.
/// 
/// After registering inputs, you must call 'bakeInputs' before any updates take place.
/// 
/// Register inputs and their associated keys, axis or virtual inputs via the provided
/// registration functions.
/// </summary>
public class WMInput
{
    public delegate void EventInputListener(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer);
    public event EventInputListener inputEvent;

    private INPUT_TYPE[] _inputs;
    private Dictionary<INPUT_TYPE, bool> _inputDown;
    private Dictionary<INPUT_TYPE, bool> _inputFresh;
    private Dictionary<INPUT_TYPE, KeyCode[]> _keyCodes;
    private Dictionary<INPUT_TYPE, AxisTracker[]> _axis;
    private Dictionary<INPUT_TYPE, INPUT_TYPE[]> _virtualCodes;
    private List<INPUT_TYPE> _tempInputs;

    /// <summary>
    /// Keeps track of KeyCode press states.
    /// </summary>
    private Dictionary<KeyCode, bool> _keyDown;
    private Dictionary<INPUT_TYPE, bool> _virtualDown;

    private WMPointer _pointer;

    private const string _DEFAULT_POINTER = "def";
    private const string _CONSTANT_TOUCH = "const";

    /// <summary>
    /// For multi-touch. Holds all touch points that are within the list, both
    /// multi-touch and only pointers.
    /// </summary>
    private Dictionary<string, WMPointer> _touchList;

    /// <summary>
    /// Holds the ids of the touches being removed this loop.
    /// </summary>
    private string[] _touchRemoval;

    /// <summary>
    /// Keeps track of the current touch being removed this loop.
    /// </summary>
    private int _removalIndex;

    /// <summary>
    /// Keeps track of whether or not the device handles multi-touch behaviour.
    /// </summary>
    private bool _multiTouchAvail;

    /// <summary>
    /// For getting proper index.
    /// </summary>
    private int _searchIndex;

    /// <summary>
    /// For getting proper index.
    /// </summary>
    private bool _searchFound;

    /// <summary>
    /// Constructor
    /// 
    /// Creates the base input arrays for containing the various input modes
    /// and inputs a mouse input out of the box.
    /// </summary>
    public WMInput()
    {
        // Mouse simulation is switched on so a single touch also arrives as mouse button 0 and
        // drives the default pointer.
        _multiTouchAvail = Input.multiTouchEnabled;
        Input.simulateMouseWithTouches = true;

        inputEvent = null;

        _tempInputs = new List<INPUT_TYPE>();
        _inputDown = new Dictionary<INPUT_TYPE, bool>();
        _inputFresh = new Dictionary<INPUT_TYPE, bool>();
        _keyCodes = new Dictionary<INPUT_TYPE, KeyCode[]>();
        _axis = new Dictionary<INPUT_TYPE, AxisTracker[]>();
        _virtualCodes = new Dictionary<INPUT_TYPE, INPUT_TYPE[]>();
        _keyDown = new Dictionary<KeyCode, bool>();
        _virtualDown = new Dictionary<INPUT_TYPE, bool>();

        _touchList = new Dictionary<string, WMPointer>();
        // Fixed capacity: more than 15 touches reaching the UP phase in one update would overrun
        // this buffer.
        _touchRemoval = new string[15];
        _removalIndex = 0;

        _lastMousePosition = new Vector3();

        _baked = false;

        // INPUT_MOUSE is registered with no keys so it has state entries, but update skips it;
        // pointer events fire it instead.
        registerInput(INPUT_TYPE.INPUT_MOUSE, new KeyCode[] { });
        _pointer = new WMPointer(_DEFAULT_POINTER, 0);
    }

    /// <summary>
    /// Update handles the internal inputs and keyboard detection.
    /// </summary>
    public void update(float dt)
    {
        /* First update most keyboard based inputs. */
        foreach (KeyCode[] itKeys in _keyCodes.Values)
        {
            // Key state is latched from GetKeyDown/GetKeyUp edges, so a key held before its input
            // was registered stays up until released and pressed again.
            foreach (KeyCode itCodes in itKeys)
            {
                if (Input.GetKeyDown(itCodes))
                {
                    _onKeyDown(itCodes);
                }
                if (Input.GetKeyUp(itCodes))
                {
                    _onKeyUp(itCodes);
                }
            }
        }

        /* Mouse state behaviour and updates. */
        if (Input.GetMouseButtonDown(0)) /* Mouse Down */
        {
            _onPointerDown(Input.mousePosition.x, Input.mousePosition.y, _DEFAULT_POINTER);
        }
        else if (Input.GetMouseButtonUp(0)) /* Mouse Up */
        {
            _onPointerUp(Input.mousePosition.x, Input.mousePosition.y, _DEFAULT_POINTER);
        }
        else if (_lastMousePosition != Input.mousePosition) /* Mouse Move */
        {
            _onPointerMove(Input.mousePosition.x, Input.mousePosition.y, _DEFAULT_POINTER);
        }

        _lastMousePosition = Input.mousePosition;

        /* Update user-registered inputs. */
        if (_inputs != null)
        {
            foreach (INPUT_TYPE itId in _inputs)
            {
                if (itId == INPUT_TYPE.INPUT_MOUSE)
                {
                    continue; /* Skipped, reserved, should not be defined. Pointer won't update this way. */
                }
                // Fresh is cleared every frame and set only on the frame the input transitions to
                // down, so it is true for exactly one update.
                _inputFresh[itId] = false;
                if (_inputDown[itId])
                {
                    if (!_isInputDown(itId))
                    {
                        _inputDown[itId] = false;

                        _fireEvent(itId, INPUT_PHASE.UP);
                    }
                }
                else
                {
                    if (_isInputDown(itId))
                    {
                        _inputDown[itId] = true;
                        _inputFresh[itId] = true;

                        _fireEvent(itId, INPUT_PHASE.DOWN);
                    }
                }
            }
        }

        /* Update pointers. */
        _pointer.update(dt);

        /**
         * Go through all touches.
         * Get anything that needs to be removed and remove it.
         * We need to remove anything that's been ended and died.
         */
        foreach (WMPointer itPointers in _touchList.Values)
        {
            if (itPointers.phase == INPUT_PHASE.UP)
            {
                _touchRemoval[_removalIndex] = itPointers.id;
                _removalIndex++;
            }
            else
            {
                itPointers.update(dt);
            }
        }
        // Removal happens after enumeration because a Dictionary cannot be modified while its
        // Values are being iterated.
        while (_removalIndex > 0)
        {
            _removalIndex--;
            _touchList[_touchRemoval[_removalIndex]].dispose();
            _touchList.Remove(_touchRemoval[_removalIndex]);
        }
    }

    private void _fireEvent(INPUT_TYPE pId, INPUT_PHASE pPhase, WMPointer pPointer = null)
    {
        if (inputEvent != null)
        {
            inputEvent(pId, pPhase, pPointer);
        }
    }

    /// <summary>
    /// Getter for the default pointer movement.
    /// </summary>
    public WMPointer pointer
    {
        get { return _pointer; }
    }

    /// <summary>
    /// Getter for the multi-touch dictionary.
    /// </summary>
    public Dictionary<string, WMPointer> multiTouch
    {
        get { return _touchList; }
    }

    /// <summary>
    /// Getter for multi-touch availability.
    /// </summary>
    public bool multiTouchAvailable
    {
        get { return _multiTouchAvail; }
    }

    /// <summary>
    /// Registers the input with an input type and keys that are associated with it.
    /// </summary>
    public void registerInput(INPUT_TYPE pInput, params KeyCode[] pKeys)
    {
        if (_baked)
        {
            throw new WMInputException("[WMInput](registerInput) Cannot register another input, input arrays have been baked.");
        }

        _initInput(pInput);
        _keyCodes[pInput] = pKeys;

        foreach (KeyCode itKey in pKeys)
        {
            if (!_keyDown.ContainsKey(itKey))
            {
                _keyDown.Add(itKey, false);
            }
        }
    }

    /// <summary>
    /// Registers an input by ID which uses the Input.GetAxis method to check for user input.
    /// </summary>
    public void registerInputAxis(INPUT_TYPE pInput, params AxisTracker[] pAxis)
    {
        if (_baked)
        {
            throw new WMInputException("[WMInput](registerInputAxis) Cannot register another input, input arrays have been baked.");
        }

        _initInput(pInput);
        _axis[pInput] = pAxis;
    }

    /// <summary>
    /// Registers an input for a virtual parameter. These can be changed during runtime and
    /// are flagged as a click whenever the virtual flag is true.
    /// </summary>
    public void registerInputVirtual(INPUT_TYPE pInput, params INPUT_TYPE[] pVirtual)
    {
        if (_baked)
        {
            throw new WMInputException("[WMInput](registerInputVirtual) Cannot register another input, input arrays have been baked.");
        }

        _initInput(pInput);
        _virtualCodes[pInput] = pVirtual;

        foreach (INPUT_TYPE itVirtuals in pVirtual)
        {
            setVirtual(itVirtuals, false);
        }
    }

    /// <summary>
    /// Creates empty key, axis and virtual arrays for a new input so _isInputDown can index all
    /// three without missing-key checks.
    /// </summary>
    private void _initInput(INPUT_TYPE pInput)
    {
        if (_inputDown.ContainsKey(pInput))
        {
            return; /* No repeats. If define twice, will skip second time. */
        }
        _tempInputs.Add(pInput);
        _inputDown.Add(pInput, false);
        _inputFresh.Add(pInput, false);
        _keyCodes.Add(pInput, new KeyCode[] { });
        _virtualCodes.Add(pInput, new INPUT_TYPE[] { });
        _axis.Add(pInput, new AxisTracker[] { });
    }

    /// <summary>
    /// Finalizes the input dictionaries to be of an iteratable state.
    /// </summary>
    public void bakeInputs()
    {
        _baked = true;

        _inputs = new INPUT_TYPE[_tempInputs.Count];
        for (int i = 0; i < _inputs.Length; i++)
        {
            _inputs[i] = _tempInputs[i];
        }
        _tempInputs = null;
    }

    /// <summary>
    /// Returns if any defined input is being held.
    /// </summary>
    public bool getAnyInput()
    {
        foreach (bool itActive in _inputDown.Values)
        {
            if (itActive)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the current state of the input.
    /// </summary>
    public bool getInput(INPUT_TYPE pKey)
    {
        return _inputDown[pKey];
    }

    /// <summary>
    /// Gets whether this is the first frame an input has been pressed.
    /// </summary>
    public bool getInputFresh(INPUT_TYPE pKey)
    {
        return _inputFresh[pKey];
    }

    private void _onKeyDown(KeyCode pKey)
    {
        _keyDown[pKey] = true;
    }

    private void _onKeyUp(KeyCode pKey)
    {
        _keyDown[pKey] = false;
    }

    /// <summary>
    /// Flags a registered virtual key as down.
    /// </summary>
    public void onVirtualDown(INPUT_TYPE pId)
    {
        if (_virtualDown.ContainsKey(pId))
        {
            _virtualDown[pId] = true;
        }
    }

    /// <summary>
    /// Flags a registered virtual key as up.
    /// </summary>
    public void onVirtualUp(INPUT_TYPE pId)
    {
        if (_virtualDown.ContainsKey(pId))
        {
            _virtualDown[pId] = false;
        }
    }
    
    /// <summary>
    /// An option to set a virtual within the code itself.
    /// </summary>
    public void setVirtual(INPUT_TYPE pVirtual, bool pDown)
    {
        // Unlike onVirtualDown, this adds the id if absent.
        _virtualDown[pVirtual] = pDown;
    }

    /// <summary>
    /// Returns the boolean activation state of a virtual key.
    /// </summary>
    public bool getVirtual(INPUT_TYPE pVirtual)
    {
        return _virtualDown[pVirtual];
    }

    /// <summary>
    /// An input is down when any bound key, axis or virtual is active; checks stop at the first
    /// hit.
    /// </summary>
    private bool _isInputDown(INPUT_TYPE pInput)
    {
        foreach (KeyCode itKeys in _keyCodes[pInput])
        {
            if (_keyDown[itKeys])
            {
                return true;
            }
        }

        foreach (AxisTracker itTracker in _axis[pInput])
        {
            if (itTracker.isActive)
            {
                return true;
            }
        }

        foreach (INPUT_TYPE itVirtual in _virtualCodes[pInput])
        {
            if (_virtualDown[itVirtual])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Default pointer events reuse the single _pointer; any other id gets a new pointer in the
    /// touch list.
    /// </summary>
    private void _onPointerDown(float pX, float pY, string pId)
    {
        pY = ConstantsApp.STAGE_HEIGHT - pY; /* Inverted so that y runs top-to-bottom instead of Unity's bottom-to-top screen-space. */

        WMPointer workPointer = null;
        if (pId == _DEFAULT_POINTER)
        {
            workPointer = _pointer;
        }
        else
        {
            // Finds the lowest index not used by a current touch, e.g. with indices 0 and 2 in use
            // this yields 1.
            _searchIndex = 0;
            _searchFound = false;
            do
            {
                _searchFound = true; /* Auto-assume to true. Will set to false on first test pass. */
                foreach (WMPointer itPointers in _touchList.Values)
                {
                    if (_searchIndex == itPointers.index)
                    {
                        _searchIndex++;
                        _searchFound = false;
                        break;
                    }
                }
            } while (!_searchFound);

            workPointer = new WMPointer(pId, _searchIndex);
            if (_touchList.ContainsKey(workPointer.id))
            {
                _touchList[workPointer.id] = workPointer;
            }
            else
            {
                _touchList.Add(workPointer.id, workPointer);
            }
        }
        workPointer.begin(pX, pY);
        _fireEvent(INPUT_TYPE.INPUT_MOUSE, INPUT_PHASE.DOWN, workPointer);

        // Without multi-touch a mirror touch at the default pointer's position is kept in the
        // list, so code reading multiTouch still sees one touch.
        workPointer = null;
        if (!_multiTouchAvail)
        {
            workPointer = new WMPointer(_CONSTANT_TOUCH, 0);
            workPointer.begin(_pointer.currentPos.x, _pointer.currentPos.y);
            if (!_touchList.ContainsKey(_CONSTANT_TOUCH))
            {
                _touchList.Add(_CONSTANT_TOUCH, workPointer);
            }
            else
            {
                _touchList[_CONSTANT_TOUCH] = workPointer;
            }
            workPointer = null;
        }
    }
    
    private void _onPointerMove(float pX, float pY, string pId)
    {
        pY = ConstantsApp.STAGE_HEIGHT - pY;

        WMPointer workPointer = null;
        if (pId == _DEFAULT_POINTER)
        {
            workPointer = _pointer;
        }
        else
        {
            // Throws if no touch with this id was started first.
            workPointer = _touchList[pId];
        }
        workPointer.move(pX, pY);
        _fireEvent(INPUT_TYPE.INPUT_MOUSE, INPUT_PHASE.MOVE, workPointer);

        workPointer = null;
        if (!_multiTouchAvail)
        {
            if (_touchList.ContainsKey(_CONSTANT_TOUCH))
            {
                _touchList[_CONSTANT_TOUCH].move(_pointer.currentPos.x, _pointer.currentPos.y);
            }
        }
    }

    private void _onPointerUp(float pX, float pY, string pId)
    {
        pY = ConstantsApp.STAGE_HEIGHT - pY;

        WMPointer workPointer = null;
        if (pId == _DEFAULT_POINTER)
        {
            workPointer = _pointer;
        }
        else
        {
            workPointer = _touchList[pId];
        }
        workPointer.end(pX, pY);
        _fireEvent(INPUT_TYPE.INPUT_MOUSE, INPUT_PHASE.UP, workPointer);

        workPointer = null;
        if (!_multiTouchAvail)
        {
            if (_touchList.ContainsKey(_CONSTANT_TOUCH))
            {
                _touchList[_CONSTANT_TOUCH].end(_pointer.currentPos.x, _pointer.currentPos.y);
            }
        }
    }

    /// <summary>
    /// Used to check if all inputs have been registered.
    /// </summary>
    private bool _baked;

    private Vector3 _lastMousePosition;
}
