/*
 * Declares MessageActionEvent, a delegate for handlers that receive a MessageAction; everything
 * else here is namespace imports.
 */
using UnityEngine;
using ServerSDK.Dependencies;
using Extensions;
using DalveLia.Scripts.Data.Domain;
using ServerSDK.Messages;
using ServerSDK.Messages.Requests;
using ServerSDK.Messages.Responses;
using ServerSDK.MessagesInternal.Requests;
using ServerSDK.MessagesInternal.Responses;
using ServerSDK.PerformanceChart;

public delegate void MessageActionEvent(MessageAction action);
