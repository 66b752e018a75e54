/*
 * Two callback contracts: one receives a Message command, the other is handed a target Transform.
 */
using UnityEngine;

public interface ICommunicationReceiver
{
    void ReceiveCommand(Message message);
}

public interface WolfCall
{
    void AnswerCall(Transform target);
}
