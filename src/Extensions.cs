/*
 * Static extension helpers for several targets: they clamp and rotate vectors, log with a prefix,
 * check attributes by reflection, build a subdivided grid mesh from a sprite, adjust renderers and
 * transforms, wait frames in a coroutine, pick or fill array elements, convert colors to
 * grayscale, read and set particle emission, edit XML nodes by attribute value, step around a
 * linked list as a ring, and test Unity objects for null. Most methods stand alone. The
 * vector-bound Clamp overloads forward to the per-axis overloads, and the XML has/remove helpers
 * both rely on GetNodeWithAttribute.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System;
using System.Linq;


public static class Extensions
{
    #region vector

    /// <summary>
    /// Each axis is clamped on its own. For example, (5, -2, 1) with every range set to [0, 3]
    /// gives (3, 0, 1).
    /// </summary>
    public static Vector3 Clamp(this Vector3 target, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax)
    {
        return new Vector3(Mathf.Clamp(target.x, xMin, xMax), Mathf.Clamp(target.y, yMin, yMax), Mathf.Clamp(target.z, zMin, zMax));
    }

    /// <summary>
    /// Unpacks the min and max vectors axis by axis into the per-axis overload.
    /// </summary>
    public static Vector3 Clamp(this Vector3 target, Vector3 min, Vector3 max)
    {
        return target.Clamp(min.x, max.x, min.y, max.y, min.z, max.z);
    }

    public static Vector2 Clamp(this Vector2 target, float xMin, float xMax, float yMin, float yMax)
    {
        return new Vector2(Mathf.Clamp(target.x, xMin, xMax), Mathf.Clamp(target.y, yMin, yMax));
    }

    public static Vector2 Clamp(this Vector2 target, Vector2 min, Vector2 max)
    {
        return target.Clamp(min.x, max.x, min.y, max.y);
    }

    /// <summary>
    /// Applies the 2D rotation matrix for an angle in degrees, turning counterclockwise for
    /// positive angles: (1, 0) rotated by 90 gives about (0, 1). tx and ty hold the old values
    /// because v.x is overwritten before v.y is computed.
    /// </summary>
    public static Vector2 Rotate(this Vector2 v, float angle)
    {
        float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
        float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        var tx = v.x;
        var ty = v.y;
        v.x = (cos * tx) - (sin * ty);
        v.y = (sin * tx) + (cos * ty);
        return v;
    }

    /// <summary>
    /// Normalizes each vector before summing, so every vector counts equally whatever its length.
    /// </summary>
    public static Vector3 AverageNormal(this Vector3[] vectorArray)
    {
        Vector3 sum = Constant.Vector3.zero;
        foreach (Vector3 vector in vectorArray)
        {
            sum += vector.normalized;
        }
        return(sum/vectorArray.Length).normalized;
    }

    /// <summary>
    /// Rotates the point's offset from the pivot by the Euler angles (in degrees) and adds the
    /// offset back to the pivot.
    /// </summary>
    public static Vector3 RotateVectorAroundPivot(this Vector3 point, Vector3 pivot, Vector3 angles)
    {
        Vector3 dir = point - pivot;
        dir = Quaternion.Euler(angles) * dir;
        point = pivot + dir;
        return point;
    }
    #endregion


    #region error
    /// <summary>
    /// Writes a line in the form "CNS2 &lt;runtime type&gt;: message [time]". The time reads
    /// "Startup" while Time.time is 0, and messageObjects fill the {n} placeholders in message.
    /// </summary>
    public static void Log<T>(this T target, bool error, string message, params System.Object[] messageObjects)
    {
        string scriptname = target.GetType().ToString();

        string currentTime = Time.time == 0f ? "Startup" : Time.time.ToString();

        string debugMessage = "CNS2";

        if (error)
            Debug.LogError(string.Format(debugMessage + " " + scriptname + ": " + message + " [" + currentTime + "]", messageObjects));
        else
            Debug.Log(string.Format(debugMessage + " " + scriptname + ": " + message + " [" + currentTime + "]", messageObjects));
    }
    #endregion

    #region gameObject

    public static void SetEulerRotation(this GameObject gameObj, float x, float y, float z)
    {
        // Sets the local rotation, relative to the parent, not the world rotation.
        gameObj.transform.localRotation = Quaternion.Euler(new Vector3(x, y, z));
    }

    #endregion


    #region reflection
    public static bool HasCustomAttribute<T>(this Type type) where T : Attribute
    {
        // Passing true also includes attributes inherited from base types.
        var attributes = type.GetCustomAttributes(true);
        return attributes.Any(x => x is T);
    }

    #endregion

    #region mesh
    /// <summary>
    /// Fills mesh with a grid of (QuadsX+1)×(QuadsY+1) vertices centered on the origin, UVs mapped
    /// into the sprite's rectangle within its texture, white vertex colors and two triangles per
    /// quad. With QuadsX=2 and QuadsY=1 that is 6 vertices and 12 triangle indices.
    /// </summary>
    public static void GenerateMesh(this Sprite newSprite, int QuadsX, int QuadsY, ref CachedMesh mesh)
    {
        int numVertices=(QuadsX + 1) * (QuadsY + 1);

        mesh.UpdateVertexAmount(numVertices);

        Vector3[] vertices = mesh.vertices;
        Vector2[] uv = mesh.uv;
        Color[] colors = mesh.colors;

        #region uv

        float totalWidth = newSprite.textureRect.width;
        float spriteOffsetX = newSprite.textureRect.xMin;

        int textureWidth = newSprite.texture.width;

        float totalHeight = newSprite.textureRect.height;
        float spriteOffsetY = newSprite.textureRect.yMin;

        int textureHeight = newSprite.texture.height;
        #endregion

        #region size

        // Despite the names, the vertex x positions use totalHeight3D (bounds.size.x) and the y
        // positions use totalWidth3D (bounds.size.y).
        float totalWidth3D = newSprite.bounds.size.y;
        float totalHeight3D = newSprite.bounds.size.x;

        #endregion

        for (int currentVertexY = 0; currentVertexY < QuadsY + 1; currentVertexY++)
        {
            for (int currentVertexX = 0; currentVertexX < QuadsX + 1; currentVertexX++)
            {
                // Vertices are stored row by row, so vertex (x, y) sits at index y*(QuadsX+1)+x.
                int currentPosition = currentVertexY * (QuadsX + 1) + currentVertexX;
                float fractionX = (float)currentVertexX / (float)QuadsX;
                float fractionY = (float)currentVertexY / (float)QuadsY;

                // Positions run from -half to +half of the size: a bounds x size of 2 with
                // QuadsX=2 gives x values of -1, 0 and 1.
                Vector3 vertice = new Vector3(totalHeight3D * fractionX - totalHeight3D / 2f, totalWidth3D * fractionY - totalWidth3D / 2f);
                // Converts the sprite's pixel rectangle into texture-normalized UVs: an offset of
                // 64, a width of 64 and a fraction of 0.5 on a 256-wide texture give (64+32)/256 =
                // 0.375.
                Vector2 UV = new Vector2((spriteOffsetX + totalWidth * fractionX) / textureWidth, (spriteOffsetY + totalHeight * fractionY) / textureHeight);

                vertices[currentPosition] = vertice;
                uv[currentPosition] = UV;

                colors[currentPosition] = Constant.Color.white;
            }
        }

        int numTriangles = QuadsX * QuadsY * 6;

        mesh.UpdateTriangleAmount(numTriangles);

        int[] triangles = mesh.triangles;

        int currentTriVertex = 0;
        int currentSingleQuad = 0;

        // Each step writes one quad's two triangles, where currentTriVertex is the quad's
        // lower-left vertex v: (v+QuadsX+2, v+1, v) and (v+QuadsX+1, v+QuadsX+2, v).
        for (int currentTriangle = 0; currentTriangle < numTriangles; currentTriangle += 6)
        {
            triangles[currentTriangle] = currentTriVertex + (2 + QuadsX);
            triangles[currentTriangle + 1] = currentTriVertex + 1;
            triangles[currentTriangle + 2] = currentTriVertex;
            triangles[currentTriangle + 3] = currentTriVertex + QuadsX + 1;
            triangles[currentTriangle + 4] = currentTriVertex + QuadsX + 2;
            triangles[currentTriangle + 5] = currentTriVertex;

            currentTriVertex++;
            currentSingleQuad++;

            //remove extra triangles on the edge
            if (currentSingleQuad == QuadsX)
            {
                // The last vertex in a row starts no quad, so it is skipped. With QuadsX=2, quads
                // start at vertices 0 and 1, then jump to 3.
                currentTriVertex++;
                currentSingleQuad = 0;
            }
        }

        // The filled arrays are assigned back to the mesh once all vertices and triangles are
        // written.
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.triangles = triangles;
    }

    public static void DisableShadowAndReflectionSettings(this MeshRenderer meshRenderer)
    {
        // Turns off shadow casting and receiving and the use of reflection and light probes for
        // this renderer.
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
        meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        meshRenderer.useLightProbes = false;
    }

    #endregion

    #region Transform 

    /// <summary>
    /// Depth-first search that returns this transform when it has the tag, otherwise the first
    /// tagged descendant in child order, or null when there is none.
    /// </summary>
    public static Transform GetChildWithTag(this Transform transform, string tag)
    {
        Transform result = null;

        if (transform.CompareTag(tag))
            return transform;

        // The loop body is empty: each child is searched in the increment clause, and the
        // condition stops the loop as soon as a search returns a non-null result.
        for (int i = 0; i < transform.childCount && result == null; result = Extensions.GetChildWithTag(transform.GetChild(i), tag), i++)
            ;

        return result;
    }

    public static void SetLocalX(this Transform transform, float x)
    {
        // localPosition returns a Vector3 struct, so a copy is edited and then assigned back.
        Vector3 localPosition = transform.localPosition;
        localPosition.x = x;
        transform.localPosition = localPosition;
    }
    #endregion

    #region coroutine
    /// <summary>
    /// Returns the Coroutine so a caller can yield on it and resume after the wait.
    /// </summary>
    public static Coroutine WaitForFrames(this MonoBehaviour behaviour, int amount)
    {
        return behaviour.StartCoroutine(waitForFrames(amount));
    }

    private static IEnumerator waitForFrames(int amount)
    {
        // Waits for the end of a frame amount times and then one more frame. With amount 0 the
        // only wait is the final yield null.
        int i = 0;
        while (i < amount)
        {
            yield return new WaitForEndOfFrame();
            i++;
        }
        yield return null;
    }
    #endregion

    #region arrays
    public static void Populate<T>(this T[] arr, T value)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            // Every slot gets the same value, which for a reference type means the same object.
            arr[i] = value;
        }
    }

    public static T GetRandomElement<T>(this T[] arr)
    {
        // The integer Random.Range excludes its upper bound, so the index falls in [0, Length). An
        // empty array still gets index 0 and throws.
        return arr[UnityEngine.Random.Range(0, arr.Length)];
    }

    public static T GetRandomElement<T>(this List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    #endregion

    #region colors
    public static Color Grayscale(this Color color)
    {
        // Weights the channels 0.3, 0.59 and 0.11 and keeps alpha: pure red (1, 0, 0) becomes gray
        // 0.3.
        float b = Vector3.Dot(new Vector3(color.r, color.g, color.b), new Vector3(0.3f, 0.59f, 0.11f));
        return new Color(b, b, b, color.a);
    }
    #endregion

    #region particlesystem
    public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
    {
        // The emission module is a handle onto the particle system, so setting rate on this local
        // copy changes the system itself.
        var emission = particleSystem.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(emissionRate);
    }
    public static float GetEmissionRate(this ParticleSystem particleSystem)
    {
        // Reads constantMax, which holds the value for a curve set as a constant by
        // SetEmissionRate.
        return particleSystem.emission.rate.constantMax;
    }
    #endregion

    #region xmldocument
    /// <summary>
    /// node is an XPath expression. The match is on any attribute's value, not its name, and the
    /// first node in document order wins, or null when nothing matches.
    /// </summary>
    public static XmlNode GetNodeWithAttribute(this XmlDocument xmlDocument, string node, string attribute)
    {
        XmlNodeList nodeElements = xmlDocument.SelectNodes(node);
        for (int i = 0; i < nodeElements.Count; i++)
        {
            for (int j = 0; j < nodeElements[i].Attributes.Count; j++)
            {
                if (nodeElements[i].Attributes[j].Value == attribute)
                    return nodeElements[i];
            }
        }
        return null;
    }

    public static bool HasNodeWithAttribute(this XmlDocument xmlDocument, string node, string attribute)
    {
        return !(xmlDocument.GetNodeWithAttribute(node, attribute) == null);
    }

    public static void RemoveNodeWithAttribute(this XmlDocument xmlDocument, string node, string attribute)
    {
        // Does nothing when no node matches.
        XmlNode xmlNode = xmlDocument.GetNodeWithAttribute(node, attribute);
        if (xmlNode != null)
        {
            xmlNode.ParentNode.RemoveChild(xmlNode);
        }
    }

    public static void CreateNodeWithAttributes(this XmlDocument xmlDocument, string parentNode, string prefix, string name, string namespaceURI, params XmlAttribute[] attributes)
    {
        XmlElement newNode = xmlDocument.CreateElement(prefix, name, namespaceURI);
        if (attributes != null)
        {
            for (int i = 0; i < attributes.Length; i++)
                newNode.Attributes.Append(attributes[i]);
        }
        // The new element goes under the first node that the parentNode XPath selects. If none is
        // found, SelectSingleNode returns null and this call throws.
        xmlDocument.SelectSingleNode(parentNode).AppendChild(newNode);
    }

    public static XmlAttribute CreateAttributeWithValue(this XmlDocument xmlDocument, string prefix, string name, string namespaceURI, string value)
    {
        XmlAttribute xmlAttribute = xmlDocument.CreateAttribute(prefix, name, namespaceURI);
        xmlAttribute.Value = value;
        return xmlAttribute;
    }

    #endregion

    #region linkedlist

    public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> current)
    {
        // Wraps around so the list acts as a ring: the last node's next is the first node.
        return current.Next ?? current.List.First;
    }

    public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> current)
    {
        return current.Previous ?? current.List.Last;
    }

    #endregion

    #region nullable
    /// <summary>
    /// Returns true for a plain null reference, and also when the receiver is not a
    /// UnityEngine.Object, because the as-cast then gives null. Unity's == and Equals overloads
    /// also report destroyed objects as null.
    /// </summary>
    public static bool IsNull(this INullableUnityObject receiver)
    {
        bool isNull = false;
        isNull = isNull || receiver == null;
        if (!isNull)
        {
            UnityEngine.Object castedOther = receiver as UnityEngine.Object;
            isNull = isNull || castedOther == null;
            if (!isNull)
            {
                isNull = isNull || castedOther.Equals(null);
            }
        }
        return isNull;
    }

    #endregion

    #region transform    
    /// <summary>
    /// Resets only the local position, rotation and scale, so the result is relative to the parent.
    /// </summary>
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Constant.Vector3.zero;
        transform.localRotation = Constant.Quaternion.identity;
        transform.localScale = Constant.Vector3.one;
    }
    #endregion
}
