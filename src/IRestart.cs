/*
 * Single-method contract. Implementers put their reset logic in Restart, which takes and returns
 * nothing.
 */
using UnityEngine;

//Интерфейс применяется для всех опциональных объектов, которые можно будет ресетнуть при рестарте? 
public interface IRestart
{
    void Restart();

}
