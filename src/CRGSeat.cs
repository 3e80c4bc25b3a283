/*
 * Empty subclass of GISeat that adds no members of its own.
 */
using UnityEngine;

public class CRGSeat : GISeat {

}
