namespace Telsarel.Interface.WMC.Eplan.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using global::Eplan.EplApi.Base;
    using global::Eplan.EplApi.DataModel.E3D;

    /// <summary>
    /// Helper class with utility methods,used with 3D instances.
    /// </summary>
    public static class Helper3D
    {
        /// <summary>
        /// Class containing constant values for names of parent mates.
        /// The constant values mark mate name of page macro
        /// </summary>
        private class MateNames
        {
            /// <summary>
            /// Corners V1 to V4 run lower left, lower right, upper right and upper left. M1 to M4
            /// are the side middles in the same order, C is the center and G1 the macro handle.
            /// </summary>
            public const string LOWER_LEFT = "V1";
            public const string LOWER_RIGHT = "V2";
            public const string UPPER_RIGHT = "V3";
            public const string UPPER_LEFT = "V4";
            public const string LOWER_MIDDLE = "M1";
            public const string MIDDLE_RIGHT = "M2";
            public const string UPPER_MIDDLE = "M3";
            public const string MIDDLE_LEFT = "M4";
            public const string CENTER = "C";
            public const string MACRO = "G1";

        }

        /// <summary>
        /// Returns macro mate
        /// </summary>
        /// <param name="placement3D">Placement to get macro mate from</param>
        /// <returns>Macro mate</returns>
        public static PointMate GetUserHandle(Placement3D placement3D)
        {
            // Returns null when the G1 mate is missing or is not a PointMate.
            PointMate handlePoint = placement3D.FindSourceMate(MateNames.MACRO, PlacementOptions.All) as PointMate;

            if (handlePoint != null)
            {
                return handlePoint;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the 2D rectangle describing the placement parent related.
        /// </summary>
        /// <param name="placement">The placement.</param>
        /// <returns>The rectangle describing the placement.</returns>
        public static Rect Get2DParentRelated(Placement3D placement)
        {
            return Get2DParentRelated(placement, placement.Parent);
        }

        /// <summary>
        /// Gets the 2D rectangle describing the placement parent related.
        /// </summary>
        /// <param name="placement">The placement.</param>
        /// <param name="parent">The parent.</param>
        /// <returns>The Rectangle describing the placement.</returns>
        public static Rect Get2DParentRelated(Placement3D placement, Placement3D parent)
        {
            // Only target mates are searched here; source mates are not considered.
            Mate mateA = placement.FindTargetMate(MateNames.LOWER_LEFT, true);

            Mate mateB;

            // A plane is spanned by its diagonal corners V1 and V3, while other placements use V1
            // and V4.
            if (placement is Plane)
            {
                mateB = placement.FindTargetMate(MateNames.UPPER_RIGHT, true);
            }
            else
            {
                mateB = placement.FindTargetMate(MateNames.UPPER_LEFT, true);
            }

            if (mateA == null || mateB == null)
            {
                // Without both mates the caller gets Rect.Empty rather than an exception.
                return Rect.Empty;
            }

            var transformationA = mateA.Transformation;
            Point3D pointA = new Point3D(transformationA.OffsetX, transformationA.OffsetY, transformationA.OffsetZ);
            var transformationB = mateB.Transformation;
            Point3D pointB = new Point3D(transformationB.OffsetX, transformationB.OffsetY, transformationB.OffsetZ);

            return GetRectOfPlacementOnParent(pointA, pointB, parent.AbsoluteTransformation);
        }

        /// <summary>
        /// Gets the 2D rectangle describing the placement
        /// </summary>
        /// <param name="pointA">Point matereferring to first mate
        /// (middle of side) </param>
        /// <param name="pointB">Point mates referring to second mate
        /// (middle of side) </param>
        /// <param name="parentTransformation">Tranformation
        /// matrice of placement</param>
        /// <returns>The rectangle describing the placement on the parent.</returns>
        public static Rect GetRectOfPlacementOnParent(Point3D pointA, Point3D pointB, Matrix3D parentTransformation)
        {
            // Matrix3D is a struct, so inverting this copy leaves the caller's matrix unchanged. A
            // non-invertible matrix makes Invert throw InvalidOperationException.
            parentTransformation.Invert();

            var pointAt = parentTransformation.Transform(pointA);
            // Z is dropped. Rect orders the two corners itself, so either point may be the lower
            // one.
            Point kp1 = new Point(pointAt.X, pointAt.Y);
            pointAt = parentTransformation.Transform(pointB);
            Point kp2 = new Point(pointAt.X, pointAt.Y);

            return new Rect(kp1, kp2);
        }

        /// <summary>
        /// Gets the bounding box of the parent placement relative to the parent
        /// </summary>
        /// <param name="placement">Part of the element's 3D appearance hierarchy.
        /// Placements are oriented in 3D space.</param>
        /// <returns>X = width, Y = height, Z = depth</returns>
        public static Size3D GetBoundingBox(this Placement3D placement)
        {
            return GetBoundingBox(placement, placement.Parent);
        }

        /// <summary>
        /// Gets the bounding box of the parent placement relative to the parent.
        /// </summary>
        /// <param name="placement">Part of the element's 3D appearance hierarchy.
        /// Placements are oriented in 3D space.</param>
        /// <param name="parent">Element's part of the 3D appearance hierarchy</param>
        /// <returns>X = width, Y = height, Z = depth</returns>
        public static Size3D GetBoundingBox(Placement3D placement, Placement3D parent)
        {
            // check for child
            if (parent == null)
            {
                // The exception only carries the error message and is never thrown; callers get a
                // zero size instead.
                using (var ex = new BaseException($"Parent of object {placement.Properties.PROPUSER_DBOBJECTID} is null", MessageLevel.Error))
                {
                    ex.FixMessage();
                }

                return new Size3D(0, 0, 0);
            }

            return GetBoundingBox(placement, parent.AbsoluteTransformation);
        }

        /// <summary>
        /// Gets the bounding box of the parent placement relative to the parent.
        /// </summary>
        /// <param name="placement">Part of the element's 3D appearance hierarchy.
        /// Placements are oriented in 3D space.</param>
        /// <param name="parentAbsoluteTransformation">Parent's absolute transformation matrix</param>
        /// <returns>X = width, Y = height, Z = depth</returns>
        public static Size3D GetBoundingBox(this Placement3D placement, Matrix3D parentAbsoluteTransformation)
        {
            // V1
            var A = placement.FindSourceMate(MateNames.LOWER_LEFT, PlacementOptions.All) ?? placement.FindTargetMate(MateNames.LOWER_LEFT);

            // V2
            var B = placement.FindSourceMate(MateNames.LOWER_RIGHT, PlacementOptions.All) ?? placement.FindTargetMate(MateNames.LOWER_RIGHT);
            // C is V4 above V1 for devices, or V3 diagonal to V1 for planes. Each mate is looked
            // up among source mates first, then among target mates.
            Mate C;

            if (placement is Plane)
            {
                // Look for V3 mate
                Mate sourceMate = placement.FindSourceMate(MateNames.UPPER_RIGHT, PlacementOptions.All);
                if (sourceMate == null)
                {
                    sourceMate = placement.FindTargetMate(MateNames.UPPER_RIGHT);
                }

                C = sourceMate;

            }
            else
            {
                // We are obviously a device, so just look for mate V4
                Mate sourceMate = placement.FindSourceMate(MateNames.UPPER_LEFT, PlacementOptions.All);
                if (sourceMate == null)
                {
                    sourceMate = placement.FindTargetMate(MateNames.UPPER_LEFT);
                }

                C = sourceMate;
            }


            if (A == null || B == null || C == null)
            {
                // One of the mates is missing, return empty bounding box
                return new Size3D(0, 0, 0);
            }

            var transformationA = A.Transformation;
            Point3D? pointA = new Point3D(transformationA.OffsetX, transformationA.OffsetY, transformationA.OffsetZ);
            var transformationB = B.Transformation;
            Point3D? pointB = new Point3D(transformationB.OffsetX, transformationB.OffsetY, transformationB.OffsetZ);
            var transformationC = C.Transformation;
            Point3D? pointC = new Point3D(transformationC.OffsetX, transformationC.OffsetY, transformationC.OffsetZ);


            Point3D? kpp1 = Transform(pointA, parentAbsoluteTransformation);
            Point3D? kpp2 = Transform(pointB, parentAbsoluteTransformation);
            Point3D? kpp3 = Transform(pointC, parentAbsoluteTransformation);

            if (!kpp1.HasValue ||
                !kpp2.HasValue ||
                !kpp3.HasValue)
            {
                return new Size3D();
            }


            Size3D size = default(Size3D);

            // Calculation of width and height
            // we have three points of the four corners
            // the x- or y-coordinate of A and B are identic
            // so we have the distance between A and B which is
            // either the width or the height. get rid of sign
            // for this we have to use the absolute value.
            // the remaining dimension results from kpp3.
            if (!Math.Round(kpp1.Value.X, 4).Equals(Math.Round(kpp2.Value.X, 4)))
            {
                // A and B differ in X, so A to B is the horizontal edge. For example, A (0,0), B
                // (40,0) and C (0,25) give width 40 and height 25. X is compared at 4 decimals so
                // that tiny rounding noise does not switch the case.
                size.X = Math.Abs(kpp2.Value.X - kpp1.Value.X); // width
                size.Y = Math.Abs(kpp3.Value.Y - kpp1.Value.Y); // height
            }
            else
            {
                if (kpp1.Value.Y > kpp2.Value.Y)
                {
                    // A to B is vertical, so the placement is turned by 90°. Width then comes from
                    // the Y difference and height from the X distance to C. For example, A (0,40),
                    // B (0,0) and C (-25,40) give 40 by 25. If A and B coincide, width and height
                    // stay 0.
                    size.X = Math.Abs(kpp1.Value.Y - kpp2.Value.Y); // width
                    size.Y = Math.Abs(kpp3.Value.X - kpp1.Value.X); // height
                }
                else if (kpp1.Value.Y < kpp2.Value.Y)
                {
                    // Same as above with B above A. For example, A (0,0), B (0,40) and C (-25,0)
                    // give width 40 and height |0 - (-25)| = 25.
                    size.X = Math.Abs(kpp2.Value.Y - kpp1.Value.Y); // width
                    size.Y = Math.Abs(kpp1.Value.X - kpp3.Value.X); // height
                }
            }


            // Depth
            // Depth is another challenge since a placement in eplan
            // is two-dimensional, e.g. a connection but also, in addition,
            // a device. The problem is that we do not know which placement
            // holds the information about its depth. To compensate for this
            // we have the task to determine the bounding box for the 3. dimension.
            // For this we need the functionality of the API again. This returns
            // us a rectangular spatial bounding box. This has three dimensions,
            // two of which are identical. But this identical value is the diameter
            // of a circle in the case of Plane and therefore has to be discarded.
            Rect3D bb = placement.GetBoundingBox(false);
            // The box sizes and the computed width and height are rounded to 2 decimals on both
            // sides, so the comparisons below match despite small floating-point differences.
            var rxv = new List<double>() { Math.Round(bb.SizeX, 2), Math.Round(bb.SizeY, 2), Math.Round(bb.SizeZ, 2) };
            var nn = from n in rxv.GroupBy(x => Math.Round(x, 2)) where n.Count() > 1 select n;
            // Except also removes duplicates. For example, a box of 40, 25, 10 with width 40 and
            // height 25 leaves 10 as the depth. A box of 40, 40, 25 leaves nothing, so the
            // repeated 40 becomes the depth. With neither case, depth stays 0.
            var rres = from jj in rxv.Except(new List<double>() { Math.Round(size.X, 2), Math.Round(size.Y, 2) }) select jj;
            if (rres.Any())
            {
                // the depth is the first value that is neither width nor height
                size.Z = rres.FirstOrDefault();
            }
            else if (nn.Any())
            {
                size.Z = nn.FirstOrDefault().Key;
            }

            return size;
        }

        /// <summary>
        /// Checks if the given Placement3D has been rotated in relation to the parent
        /// Some parts such as the module block adapter and the module block devider have been built with a BoundingBox for peak performance.
        /// Regrettably does that mean we dont want to calculate the BoundingBox for performance reasons and can no longer calculate the rotation state
        /// with the known math formula.
        /// Instead we use an IFTRUE if mate statement to determine our rotation from the master
        /// </summary>
        public static bool IsRotated(this Placement3D placement3D, Placement3D parent = null)
        {
            if (parent == null)
            {
                parent = placement3D.Parent;
            }
            // Only placements on a mounting rail are checked. Any other parent, including a null
            // one, means not rotated.
            if (parent as MountingRail == null)
            {
                return false;
            }

            //Mate names commonly used to describe a rectangle
            List<string> mateNamesOfInterest = new List<string>();
            mateNamesOfInterest.Add(MateNames.LOWER_LEFT);
            mateNamesOfInterest.Add(MateNames.LOWER_RIGHT);
            mateNamesOfInterest.Add(MateNames.UPPER_RIGHT);
            mateNamesOfInterest.Add(MateNames.UPPER_LEFT);
            mateNamesOfInterest.Add(MateNames.LOWER_MIDDLE);
            mateNamesOfInterest.Add(MateNames.MIDDLE_RIGHT);
            mateNamesOfInterest.Add(MateNames.UPPER_MIDDLE);
            mateNamesOfInterest.Add(MateNames.MIDDLE_LEFT);
            mateNamesOfInterest.Add(MateNames.CENTER);

            //Map each string to its corresponding point3d
            Dictionary<string, Point3D> transformedPoints = new Dictionary<string, Point3D>();

            foreach (var name in mateNamesOfInterest)
            {
                // Missing mates are skipped; only mates found on the placement take part.
                Mate mate = GetMate(placement3D, name);
                if (mate == null)
                {
                    continue;
                }

                // This picks the Point3D/Matrix3D overload, which returns null for a
                // non-invertible parent matrix. Such points are left out.
                Point3D? point = Transform(GetPoint(mate), parent.AbsoluteTransformation);
                if (point.HasValue)
                {
                    transformedPoints.Add(name, point.Value);
                }
            }

            //List of comparisons to have a good enough choice to determine the rotation state
            //Since not every placement3D has every Mate we have to find a minimum heuristic
            //that allows us to determine rotation state on polymorphic placements
            List<Tuple<string, string>> rotationCheckIndices = new List<Tuple<string, string>>()
            {
                Tuple.Create(MateNames.LOWER_LEFT, MateNames.UPPER_RIGHT),
                Tuple.Create(MateNames.LOWER_LEFT, MateNames.UPPER_LEFT),
                Tuple.Create(MateNames.LOWER_LEFT, MateNames.MIDDLE_RIGHT),
                Tuple.Create(MateNames.LOWER_LEFT, MateNames.UPPER_MIDDLE),
                Tuple.Create(MateNames.LOWER_LEFT, MateNames.MIDDLE_LEFT),
                Tuple.Create(MateNames.LOWER_LEFT, MateNames.CENTER),
                Tuple.Create(MateNames.LOWER_RIGHT, MateNames.UPPER_RIGHT),
                Tuple.Create(MateNames.LOWER_RIGHT, MateNames.UPPER_LEFT),
                Tuple.Create(MateNames.LOWER_RIGHT, MateNames.MIDDLE_RIGHT),
                Tuple.Create(MateNames.LOWER_RIGHT, MateNames.UPPER_MIDDLE),
                Tuple.Create(MateNames.LOWER_RIGHT, MateNames.MIDDLE_LEFT),
                Tuple.Create(MateNames.LOWER_RIGHT, MateNames.CENTER),
                Tuple.Create(MateNames.LOWER_MIDDLE, MateNames.UPPER_RIGHT),
                Tuple.Create(MateNames.LOWER_MIDDLE, MateNames.UPPER_LEFT),
                Tuple.Create(MateNames.LOWER_MIDDLE, MateNames.MIDDLE_RIGHT),
                Tuple.Create(MateNames.LOWER_MIDDLE, MateNames.UPPER_MIDDLE),
                Tuple.Create(MateNames.LOWER_MIDDLE, MateNames.MIDDLE_LEFT),
                Tuple.Create(MateNames.LOWER_MIDDLE, MateNames.CENTER),
                Tuple.Create(MateNames.MIDDLE_RIGHT, MateNames.UPPER_RIGHT),
                Tuple.Create(MateNames.MIDDLE_RIGHT, MateNames.UPPER_LEFT),
                Tuple.Create(MateNames.MIDDLE_RIGHT, MateNames.UPPER_MIDDLE),
                Tuple.Create(MateNames.MIDDLE_LEFT, MateNames.UPPER_RIGHT),
                Tuple.Create(MateNames.MIDDLE_LEFT, MateNames.UPPER_LEFT),
                Tuple.Create(MateNames.MIDDLE_LEFT, MateNames.UPPER_MIDDLE),
                Tuple.Create(MateNames.CENTER, MateNames.UPPER_RIGHT),
                Tuple.Create(MateNames.CENTER, MateNames.UPPER_LEFT),
                Tuple.Create(MateNames.CENTER, MateNames.UPPER_MIDDLE),
            };

            // Pairs are tried in list order and the first pair with both points decides, so
            // earlier pairs take priority. Each pair puts a lower or middle mate before a higher
            // one.
            foreach (var item in rotationCheckIndices)
            {
                // Rotated means the first mate, which sits lower on the unrotated part, has a
                // larger Y than the second one in parent coordinates.
                if (transformedPoints.TryGetValue(item.Item1, out var point1) && transformedPoints.TryGetValue(item.Item2, out var point2))
                {
                    //TopLeft Y is a smaller value, the further the mate is towards the bottom
                    return point1.Y > point2.Y;
                }
            }

            //This case indicates that the heuristic is wrong and more Mate Comparisons are needed that cover the missing Mates
            throw new InvalidOperationException("Not enough points to determine rotation");
        }

        // Needed for the above
        private static Mate GetMate(Placement3D placement3D, string mateName)
        {
            // Source mates take precedence over target mates of the same name.
            Mate mate = placement3D.FindSourceMate(mateName, PlacementOptions.All);
            if (mate == null)
            {
                mate = placement3D.FindTargetMate(mateName);
            }
            return mate;
        }

        // Needed for the above
        public static Point3D GetPoint(Mate mate)
        {
            var transformation = mate.Transformation;
            return new Point3D(transformation.OffsetX, transformation.OffsetY, transformation.OffsetZ);
        }

        /// <summary>
        /// transform the point into the parent system
        /// </summary>
        /// <param name="point">point3d object</param>
        /// <param name="parentTransformation">transformation matrix</param>
        /// <returns>transformed point, or null if the matrix cannot be inverted</returns>
        public static Point3D? Transform(this Point3D point, Matrix3D parentTransformation)
        {
            try
            {
                // Works on a copy, so the caller's matrix is not inverted. A non-invertible matrix
                // throws in Invert, and this method returns null in that case.
                Matrix3D ppt = parentTransformation;
                ppt.Invert();
                return ppt.Transform(point);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// transform the point into the parent system
        /// </summary>
        /// <param name="pointA">point3d object</param>
        /// <param name="parentTransformation">transformation matrix</param>
        /// <returns>transformed point</returns>
        public static Point3D Transform(Point3D? pointA, Matrix3D? parentTransformation)
        {
            // A missing point or matrix yields the origin. Unlike the overload above, an exception
            // from Invert is not caught here.
            if (pointA.HasValue &&
               parentTransformation.HasValue)
            {
                Matrix3D ppt = parentTransformation.Value;
                ppt.Invert();
                return ppt.Transform(pointA.Value);
            }
            else
            {
                return new Point3D(0, 0, 0);
            }
        }

        public static Point3D TransformPoint(Point3D? pointA, Placement3D parent)
        {
            // Uses the parent's absolute transformation, the same frame as GetBoundingBox and
            // GetLocation.
            return Transform(pointA, parent.AbsoluteTransformation);
        }
        #region Private Methods

        /// <summary>
        /// Gets the location of parent Placement3D
        /// </summary>
        /// <param name="placement"><see cref="Placement3D"/></param>
        /// <returns>Top left point of placement</returns>
        public static Point3D GetLocation(Placement3D placement)
        {
            return GetLocation(placement, placement.Parent);
        }

        /// <summary>
        /// Gets the location of parent Placement3D
        /// </summary>
        /// <param name="placement"><see cref="Placement3D"/></param>
        /// <param name="parent"><see cref="Placement3D"/></param>
        /// <returns>Top left point of placement</returns>
        public static Point3D GetLocation(this Placement3D placement, Placement3D parent)
        {
            return GetLocation(placement, parent.AbsoluteTransformation);
        }

        /// <summary>
        /// Gets the location of parent Placement3D
        /// </summary>
        /// <param name="placement"><see cref="Placement3D"/></param>
        /// <param name="parentAbsolutTransformation">Absolute transformation matrix of parent</param>
        /// <returns>Top left point of placement</returns>
        public static Point3D GetLocation(Placement3D placement, Matrix3D parentAbsolutTransformation)
        {

            // V1
            var A = placement.FindSourceMate(MateNames.LOWER_LEFT, PlacementOptions.All) ?? placement.FindTargetMate(MateNames.LOWER_LEFT);

            // V2
            var B = placement.FindSourceMate(MateNames.LOWER_RIGHT, PlacementOptions.All) ?? placement.FindTargetMate(MateNames.LOWER_RIGHT);
            // Same mate lookup as GetBoundingBox: V1, V2, and V4 for devices or V3 for planes,
            // each from source mates first, then target mates.
            Mate C;

            if (placement is Plane)
            {
                // Look for V3 mate
                Mate sourceMate = placement.FindSourceMate(MateNames.UPPER_RIGHT, PlacementOptions.All);
                if (sourceMate == null)
                {
                    sourceMate = placement.FindTargetMate(MateNames.UPPER_RIGHT);
                }

                C = sourceMate;

            }
            else
            {
                // We are obviously a device, so just look for mate V4
                Mate sourceMate = placement.FindSourceMate(MateNames.UPPER_LEFT, PlacementOptions.All);
                if (sourceMate == null)
                {
                    sourceMate = placement.FindTargetMate(MateNames.UPPER_LEFT);
                }

                C = sourceMate;
            }

            // Missing mates give the origin. Only Components get an error message, since only
            // their name is reported.
            if (A == null || B == null || C == null)
            {
                // One of the mates is missing
                if (placement is Component)
                {
                    GenerateMessage($"Placement {((Component)placement).Name} , doesn't have all necessary mates.", MessageLevel.Error);
                }
                return new Point3D();
            }

            var transformationA = A.Transformation;
            Point3D? pointA = new Point3D(transformationA.OffsetX, transformationA.OffsetY, transformationA.OffsetZ);
            var transformationB = B.Transformation;
            Point3D? pointB = new Point3D(transformationB.OffsetX, transformationB.OffsetY, transformationB.OffsetZ);
            var transformationC = C.Transformation;
            Point3D? pointC = new Point3D(transformationC.OffsetX, transformationC.OffsetY, transformationC.OffsetZ);

            Point3D? kpp1 = Transform(pointA, parentAbsolutTransformation);
            Point3D? kpp2 = Transform(pointB, parentAbsolutTransformation);
            Point3D? kpp3 = Transform(pointC, parentAbsolutTransformation);

            if (!kpp1.HasValue ||
                !kpp2.HasValue ||
                !kpp3.HasValue)
            {
                return new Point3D();
            }

            // find top left point of the 3 points
            if ((kpp1.Value.X < kpp2.Value.X || kpp1.Value.Y < kpp2.Value.Y) &&
                (kpp1.Value.X < kpp3.Value.X || kpp1.Value.Y < kpp3.Value.Y))
            {
                // A point is chosen when, against each other point, it is smaller in X or in Y.
                // For example, A (0,0), B (40,0) and C (0,25) pick A. A point that loses a
                // comparison falls through to the next candidate, ending with kpp3.
                return kpp1.Value;
            }

            if ((kpp2.Value.X < kpp1.Value.X || kpp2.Value.Y < kpp1.Value.Y) &&
                (kpp2.Value.X < kpp3.Value.X || kpp2.Value.Y < kpp3.Value.Y))
            {
                return kpp2.Value;
            }

            return kpp3.Value;
        }

        private static void GenerateMessage(string message, MessageLevel level)
        {
            using (var baseException = new BaseException(message, level))
            {
                baseException.FixMessage();
            }
        }
        #endregion
    }
}
