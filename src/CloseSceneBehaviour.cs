/*
 * An empty StateMachineBehaviour: attaching it to an animator state adds no behaviour.
 */
using UnityEngine;

public class CloseSceneBehaviour : StateMachineBehaviour
{
}
