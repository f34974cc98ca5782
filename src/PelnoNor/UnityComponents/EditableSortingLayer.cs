/*
 * Holds no code. RequireComponent ties it to objects that have a Renderer.
 */
using UnityEngine;

namespace PelnoNor.UnityComponents
{
	[RequireComponent(typeof(Renderer))]
	public class EditableSortingLayer : MonoBehaviour {

	}
}
