/*
 * Computes where EPLAN 3D placements sit relative to a parent placement from the translation
 * offsets of a few named mates: their 2D rectangle, their width, height and depth, their lower
 * corner, and whether they are turned. Each mate offset is treated as a point and mapped into the
 * parent's frame through the inverse of the parent's AbsoluteTransformation. The overloads chain
 * from placement, to placement plus parent, to the parent's matrix; the placement-only ones use
 * placement.Parent. No state is kept beyond the mate name constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eplan.EplApi.DataModel.E3D;
using System.Windows;
using System.Windows.Media.Media3D;
using Eplan.EplApi.DataModel.E3D.Mate.Enums;
using Eplan.EplApi.Base;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer
{
    public class Helper3D
    {

        /// <summary>
        /// Mate names looked up on placements. Planes use PlaneUpperRightMateName for the
        /// upper-right corner and other placements use OldUpperRightMateName, except in IsRotated,
        /// which uses the Plane name for every placement.
        /// </summary>
        private class MateNames
        {
            public const string UserMateName = "G1";
            public const string PlaneLowerLeftMateName = "V1";
            public const string PlaneLowerRightMateName = "V2";
            public const string PlaneUpperRightMateName = "V3";
            public const string OldUpperRightMateName = "V4";
        }

        /// <summary>
        /// Check if placement has user mate.
        /// Returns the mate if it has, null if not.
        /// </summary>
        public static PointMate GetUserHandle(Placement3D placement3D)
        {
            // The as cast gives null both when no source mate has this name and when the mate
            // found is not a PointMate.
            PointMate pointMate = placement3D.FindSourceMate(MateNames.UserMateName) as PointMate;
            if (pointMate != null)
            {
                return pointMate;
            }
            return null;
        }

        /// <summary>
        /// For the given placement return the parent Rectangle related to the parent.
        /// </summary>
        public static Rect Get2DParentRelated(Placement3D placement)
        {
            return Get2DParentRelated(placement, placement.Parent);
        }

        /// <summary>
        /// For the given placement return the parent Rectangle related to the paremeter parent.
        /// </summary>
        public static Rect Get2DParentRelated(Placement3D placement, Placement3D parent)
        {
            // Only target mates are searched here, with true as the second argument and no
            // fallback to source mates, unlike GetBoundingBox and GetLocation.
            Mate mbl = placement.FindTargetMate(MateNames.PlaneLowerLeftMateName, true);
            Mate mur;
            if (placement is Plane)
            {
                mur = placement.FindTargetMate(MateNames.PlaneUpperRightMateName, true);
            }
            else
            {
                mur = placement.FindTargetMate(MateNames.OldUpperRightMateName, true);
            }
            // Without both corners no rectangle can be formed; Rect.Empty lets callers test
            // IsEmpty instead of receiving a zero rectangle at the origin.
            if (mbl == null || mur == null)
            {
                return Rect.Empty;
            }
            else
            {
                Point3D pL = new Point3D(mbl.Transformation.OffsetX, mbl.Transformation.OffsetY, mbl.Transformation.OffsetZ);
                Point3D pR = new Point3D(mur.Transformation.OffsetX, mur.Transformation.OffsetY, mur.Transformation.OffsetZ);
                return GetRectOfPlacementOnParent(pL, pR, parent.AbsoluteTransformation);
            }
        }
        
        /// <summary>
        /// For the given points return the rectangle created from them on the parent.
        /// </summary>
        public static Rect GetRectOfPlacementOnParent(Point3D pointA, Point3D pointB, Matrix3D parentTransformation)
        {
            // Matrix3D is a struct, so inverting the parameter leaves the caller's matrix
            // unchanged; Invert throws if the matrix has no inverse.
            parentTransformation.Invert();
            Point3D pros = parentTransformation.Transform(pointA);
            Point topLeft = new Point(pros.X, pros.Y);

            pros = parentTransformation.Transform(pointB);
            Point botRight = new Point(pros.X, pros.Y);

            // Z is dropped, and Rect(Point, Point) spans both points in any order, so width and
            // height stay positive for turned placements. Example: points mapped to (200, 300) and
            // (0, 0) give X 0, Y 0, width 200, height 300.
            return new Rect(topLeft, botRight);
        }

        public static Size3D GetBoundingBox(Placement3D placement)
        {
            return GetBoundingBox(placement, placement.Parent);
        }

        public static Size3D GetBoundingBox(Placement3D placement, Placement3D parent)
        {
            return GetBoundingBox(placement, parent.AbsoluteTransformation);
        }

        public static Size3D GetBoundingBox(Placement3D placement, Matrix3D parentAbsoluteTransformation)
        {
            // Mate for the lower left (2d)
            var mateBottomLeft = placement.FindSourceMate(MateNames.PlaneLowerLeftMateName) ?? placement.FindTargetMate(MateNames.PlaneLowerLeftMateName, false);

            // Mate for the lowe right (2d)
            var mateBottomRight = placement.FindSourceMate(MateNames.PlaneLowerRightMateName) ?? placement.FindTargetMate(MateNames.PlaneLowerRightMateName, false);

            // Mate for the upper right (2d)
            Mate mateTopRight;
            // Each corner comes from a source mate when one exists and otherwise from a target
            // mate; if any corner is missing the size is all zero.
            if (placement is Plane)
            {
                mateTopRight = placement.FindSourceMate(MateNames.PlaneUpperRightMateName) ?? placement.FindTargetMate(MateNames.PlaneUpperRightMateName, false);
            }
            else
            {
                mateTopRight = placement.FindSourceMate(MateNames.OldUpperRightMateName) ?? placement.FindTargetMate(MateNames.OldUpperRightMateName, false);
            }

            if (mateBottomLeft == null || mateBottomRight == null || mateTopRight == null)
            {
                return new Size3D(0, 0, 0);
            }

            Point3D pL = new Point3D(mateBottomLeft.Transformation.OffsetX, mateBottomLeft.Transformation.OffsetY, mateBottomLeft.Transformation.OffsetZ);
            Point3D pR = new Point3D(mateBottomRight.Transformation.OffsetX, mateBottomRight.Transformation.OffsetY, mateBottomRight.Transformation.OffsetZ);
            Point3D pST = new Point3D(mateTopRight.Transformation.OffsetX, mateTopRight.Transformation.OffsetY, mateTopRight.Transformation.OffsetZ);

            Point3D? tppL = transform(pL, parentAbsoluteTransformation);
            Point3D? tpR = transform(pR, parentAbsoluteTransformation);
            Point3D? ptST = transform(pST, parentAbsoluteTransformation);

            if (!tppL.HasValue || !tpR.HasValue || !ptST.HasValue)
            {
                return new Size3D(0, 0, 0);
            }

            // Find out the displacement and the third size (depth)
            Size3D size = new Size3D();

            // If the X coordinates differ, the width lies on X and the height on Y
            if (!Math.Round((tppL.Value).X, 4).Equals(Math.Round(tpR.Value.X, 4)))
            {
                // Example: lower-left (0, 0), lower-right (200, 0) and upper-right (200, 300) give
                // X = 200 and Y = 300.
                size.X = Math.Abs(tpR.Value.X - tppL.Value.X);
                size.Y = Math.Abs(ptST.Value.Y - tppL.Value.Y);
            }
            // Otherwise the width lies on Y and the height on X
            else if (tppL.Value.Y > tpR.Value.Y)
            {
                // Example of a quarter turn: lower-left (0, 200), lower-right (0, 0), upper-right
                // (300, 0) have equal X and a larger lower-left Y, so X = 200 and Y = 300.
                size.X = Math.Abs(tppL.Value.Y - tpR.Value.Y);
                size.Y = Math.Abs(ptST.Value.X - tppL.Value.X);
            }
            else if (tppL.Value.Y < tpR.Value.Y)
            {
                // If lower-left and lower-right have equal rounded X and equal Y, no branch runs
                // and X and Y stay 0.
                size.X = Math.Abs(tpR.Value.Y - tppL.Value.Y);
                size.Y = Math.Abs(tppL.Value.X - ptST.Value.X);
            }

            // Check in which axis is third dimension (depth) of the placement
            var boundingBox = placement.GetBoundingBox(false);
            var sizes = new List<double> { Math.Round(boundingBox.SizeX, 2), Math.Round(boundingBox.SizeY, 2), Math.Round(boundingBox.SizeZ, 2) };
            var duplicates = sizes.GroupBy(x => Math.Round(x, 2)).Where(g => g.Count() > 1).Select(v => v);

            // Except is a set difference: it removes every box size equal to the rounded width or
            // height and merges repeats. Example: box sizes 200, 300, 80 with width 200 and height
            // 300 leave 80 as depth.
            var different =
                sizes.Except(new List<double>
                {
                    Math.Round(size.X, 2),
                    Math.Round(size.Y, 2)
                });
            if (different.Any())
            {
                size.Z = different.FirstOrDefault();
            }
            else if (duplicates.Any())
            {
                // Reached when every box size matches the width or height, e.g. sizes 200, 200,
                // 300 with width 200 and height 300 take the repeated 200 as depth. Otherwise Z
                // stays 0.
                size.Z = duplicates.FirstOrDefault().Key;
            }
            return size;
        }

        /// <summary>
        /// True when, in the parent's frame, the upper-right corner has a smaller X than the
        /// lower-left corner. Only source mates are searched, and the result is false if either
        /// mate is missing.
        /// </summary>
        public static bool IsRotated(Placement3D placement3D, Matrix3D parentAbsoluteTransformation)
        {
            Mate mateA = placement3D.FindSourceMate(MateNames.PlaneLowerLeftMateName);
            Mate mateB = placement3D.FindSourceMate(MateNames.PlaneUpperRightMateName);

            if (mateA != null && mateB != null)
            {
                Point3D pointMateA = new Point3D(mateA.Transformation.OffsetX, mateA.Transformation.OffsetY, mateA.Transformation.OffsetZ);
                Point3D pointMateB = new Point3D(mateB.Transformation.OffsetX, mateB.Transformation.OffsetY, mateB.Transformation.OffsetZ);

                Point3D? ptmA = transform(pointMateA, parentAbsoluteTransformation);
                Point3D? ptmB = transform(pointMateB, parentAbsoluteTransformation);

                return ptmB.Value.X < ptmA.Value.X;
            }
            return false;
        }

        /// <summary>
        /// Applies the inverse of the given matrix to the point, mapping it into that matrix's
        /// frame. If either argument is null the origin is returned.
        /// </summary>
        public static Point3D transform(Point3D? pointA, Matrix3D? parentTransformation)
        {
            if (!pointA.HasValue || !parentTransformation.HasValue)
            {
                return new Point3D();
            }
            var matrix = parentTransformation.Value;
            matrix.Invert();
            return matrix.Transform(pointA.Value);
        }

        public static Point3D TransformPoint(Point3D? pointA, Placement3D parent)
        {
            return transform(pointA, parent.AbsoluteTransformation);
        }

        public static Point3D GetLocation(Placement3D placement)
        {
            return GetLocation(placement, placement.Parent);
        }

        public static Point3D GetLocation(Placement3D placement, Placement3D parent)
        {
            return GetLocation(placement, parent.AbsoluteTransformation);
        }

        /// <summary>
        /// Returns one of the three mapped corners as the location in the parent's frame, or the
        /// origin when a corner mate is missing.
        /// </summary>
        public static Point3D GetLocation(Placement3D placement, Matrix3D parentAbsolutTransformation)
        {
            // Mate for the lower left (2d)
            var mateBottomLeft = placement.FindSourceMate(MateNames.PlaneLowerLeftMateName) ?? placement.FindTargetMate(MateNames.PlaneLowerLeftMateName, false);

            // Mate for the lowe right (2d)
            var mateBottomRight = placement.FindSourceMate(MateNames.PlaneLowerRightMateName) ?? placement.FindTargetMate(MateNames.PlaneLowerRightMateName, false);

            // Mate for the upper right (2d)
            Mate mateTopRight;
            if (placement is Plane)
            {
                mateTopRight = placement.FindSourceMate(MateNames.PlaneUpperRightMateName) ?? placement.FindTargetMate(MateNames.PlaneUpperRightMateName, false);
            }
            else
            {
                mateTopRight = placement.FindSourceMate(MateNames.OldUpperRightMateName) ?? placement.FindTargetMate(MateNames.OldUpperRightMateName, false);
            }

            if (mateBottomLeft == null || mateBottomRight == null || mateTopRight == null)
            {
                // The name is read from Component, so only Components are reported; other
                // placements get the origin without a message.
                if (placement is Component)
                {
                    GenerateMessage($"Placement {((Component)placement).Name} , doesn't have all necessary mates.", MessageLevel.Error);
                }
                return new Point3D();
            }

            var pL = new Point3D(mateBottomLeft.Transformation.OffsetX, mateBottomLeft.Transformation.OffsetY, mateBottomLeft.Transformation.OffsetZ);
            var pR = new Point3D(mateBottomRight.Transformation.OffsetX, mateBottomRight.Transformation.OffsetY, mateBottomRight.Transformation.OffsetZ);
            var pST = new Point3D(mateTopRight.Transformation.OffsetX, mateTopRight.Transformation.OffsetY, mateTopRight.Transformation.OffsetZ);

            Point3D? tppL = transform(pL, parentAbsolutTransformation);
            Point3D? tpR = transform(pR, parentAbsolutTransformation);
            Point3D? ptST = transform(pST, parentAbsolutTransformation);

            if (!tppL.HasValue || !tpR.HasValue || !ptST.HasValue)
            {
                return new Point3D();
            }

            // A corner is chosen if it is below or left of each other corner on at least one axis;
            // lower-left is tried first, then lower-right, then upper-right. Example: turned half
            // a turn, lower-left (200, 300), lower-right (0, 300), upper-right (0, 0) fail both
            // tests, so the upper-right (0, 0) is returned.
            if ((tppL.Value).X < tpR.Value.X || (tppL.Value).Y < tpR.Value.Y)
            {
                if ((tppL.Value).X < ptST.Value.X || (tppL.Value).Y < ptST.Value.Y)
                {
                    return tppL.Value;
                }
            }
            if (tpR.Value.X < tppL.Value.X || tpR.Value.Y < tppL.Value.Y)
            {
                if (tpR.Value.X < ptST.Value.X || tpR.Value.Y < ptST.Value.Y)
                {
                    return tpR.Value;
                }
            }
            return ptST.Value;
        }

        private static void GenerateMessage(string message, MessageLevel level)
        {
            using (BaseException exception = new BaseException(message, level))
            {
                exception.FixMessage();
            }
        }
    }
}
